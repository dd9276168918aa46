/*
 * Picks display text for a boolean from a semicolon-separated parameter and can evaluate that text
 * as an expression against a named data context. The value becomes a nullable boolean, the
 * matching segment is passed through ExpressionConverter.DecodeExpressionParameterString, and text
 * starting with '=' is compiled with ExpressionCompiler and run, entity results being shown by
 * their default display property. Only one-way binding is supported.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using DaldaVia.Common;
using System.Security;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Converters
{
    /// <summary>
    /// A converter to convert a boolean value to a text
    /// </summary>
    /// <example>
    /// <![CDATA[<TextBlock Text="{Binding IsActive, Converter={StaticResource BooleanToTextConverter}, ConverterParameter='Active;Inactive'}" />]]>
    /// </example>
    public class BooleanToTextConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? boolValue = null;
            
            // Only a null value leaves boolValue empty and can select the third segment; text that
            // doesn't parse counts as false.
            if (value != null)
            {
                if (value is Boolean)
                    boolValue = new Nullable<bool>((bool)value);
                else
                {
                    bool x;
                    bool.TryParse(value.ToString(), out x);
                    boolValue = new Nullable<bool>(x);
                }
            }

            string returnValue = String.Empty;

            if (parameter != null)
            {
                // With 'Active;Inactive', false gives "Inactive", while a null value gives an
                // empty string because there is no third segment.
                var param = parameter.ToString().Split(new[] { ';' });

                // true = index 0
                //.............
                if (boolValue.HasValue && boolValue.Value && param.Length > 0)
                    returnValue = ExpressionConverter.DecodeExpressionParameterString(param[0]);

                // false = index 1
                //.............
                else if (boolValue.HasValue && !boolValue.Value && param.Length > 1)
                    returnValue = ExpressionConverter.DecodeExpressionParameterString(param[1]);

                // null = index 2
                //.............
                else if (!boolValue.HasValue && param.Length > 2)
                    returnValue = ExpressionConverter.DecodeExpressionParameterString(param[2]);

                // if value starts with '=' then it is an expression which is evaluated
                //......................................................................
                if (returnValue.StartsWith("=") && param.Length > 3)
                {
                    // index 3 = always data contect
                    //..............................
                    var datacontext = UI.Common.DataContextConnections.Current.FirstOrDefault(d => d.Name == param[3]);

                    // decode xml
                    //...........
                    var expression = returnValue.Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
                    // &amp; is unescaped last above so that an encoded "&amp;lt;" ends as the
                    // literal "&lt;" rather than "<"; Substring(1) below drops the leading '='.
                    try
                    {
                        // Compile and execute the expression
                        //...................................
                        Object val = null;
                        // With no connection of that name the expression compiles without a model
                        // and runs with no environment; otherwise it compiles against the
                        // connection's model and runs with its environment.
                        if (datacontext == null)
                            val = ExpressionCompiler.CompileExpression<Object>(expression.Substring(1), null, false, null).Function(null);
                        else
                            val = ExpressionCompiler.CompileEnvironmentExpression<Object>(expression.Substring(1), datacontext.DataContext.Model, false, null, null).Function(null, datacontext.DataContext.Environment, null);
                        // Retrieve value from DisplayPropertyName
                        //.........................................................................
                        DaldaVia.Data.EntityObject entity = val as DaldaVia.Data.EntityObject;
                        // An entity result is replaced by the member named by its entity's
                        // DefaultDisplayPropertyName, so the text shows that member rather than
                        // the object's ToString.
                        if (entity != null)
                        {
                            val = entity.GetMember(entity.Entity.DefaultDisplayPropertyName);
                        }

                        if (val == null)
                            returnValue = String.Empty;
                        else
                            returnValue = val.ToString();
                    }
                    catch (Exception ex)
                    {
                        // A failed compile or evaluation is logged and its message becomes the
                        // displayed text instead of propagating out of the binding.
                        Logger.Write(LogLevel.Error, "Failure while converting expression '{0}': {1} at\r\n{2}", expression, ex.Message, ex.StackTrace);
                        return ex.Message;
                    }
                }
            }

            // Text starting with '=' comes back unevaluated, '=' included, when the parameter has
            // fewer than four segments.
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
