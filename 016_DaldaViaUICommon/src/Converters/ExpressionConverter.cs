using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using System.Linq;

namespace DaldaVia.UI.Common.Converters
{
   /// <summary>
   /// When applied to a DaldaVia.Data.EntityObject, 
   /// this converter evaluates an expression against the object.
   /// </summary>
   public class ExpressionConverter : IValueConverter
   {
      /// <summary>
      /// Encodes the expression string to a Base64 encoded string.
      /// </summary>
      /// <param name="expression">expression string</param>
      /// <returns>Base-64 encoded string of the expression string</returns>
      public static string EncodeExpressionParameterString(string expression)
      {
         if (expression == null)
         {
            expression = string.Empty;
         }
         // Base64 lets the expression be passed as a binding parameter without its characters
         // breaking markup; null is encoded the same way as an empty string.
         return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(expression));
      }

      /// <summary>
      /// Decodes the Base64 encoded string to an expression string.
      /// </summary>
      /// <param name="encodedExpression">Base-64 encoded string</param>
      /// <returns>expression string</returns>
      public static string DecodeExpressionParameterString(string encodedExpression)
      {
         // Throws a FormatException if the input is not valid Base64; Convert does not catch this.
         byte[] bytes = System.Convert.FromBase64String(encodedExpression);
         return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
      }

      #region IValueConverter Members

      /// <summary>
      /// Converts an expression that is provided as a converter parameter by evaluating
      /// it against the provided object.
      /// </summary>
      /// <param name="value">DaldaVia.Data.EntityObject to which the expression is to be applied.</param>
      /// <param name="targetType">The type of the binding target property.</param>
      /// <param name="parameter">The parameter to the converter, expected is a string.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         EntityObject entity = value as EntityObject;
         string expressionString = parameter as string;

         DataContextConnection dataContextConnection = null;
         // Both the entity and the parameter are required; a missing one is logged and then
         // throws, so the binding gets no value.
         if (entity == null)
         {
            string message = "The provided value is null.";
            Logger.Write(LogLevel.Error, message);
            throw new ArgumentException(message, "value");
         }
         if (string.IsNullOrEmpty(expressionString))
         {
            string message = "The provided parameter is null or an empty string.";
            Logger.Write(LogLevel.Error, message);
            throw new ArgumentException(message, "value");
         }
         // The parameter has the form "<base64 expression>;<connection name>", and the connection
         // part is optional.
         var parameters = parameter.ToString().Split(';');
         var encodedExpression = parameters[0];
         if (string.IsNullOrEmpty(encodedExpression))
         {
            string message = "The provided parameter is null or an empty string.";
            Logger.Write(LogLevel.Error, message);
            throw new ArgumentException(message, "value");
         }
         if (parameters.Count() > 1)
         {
            // If the connection name does not match, the connection stays null and the expression
            // is evaluated without an environment.
            dataContextConnection = DataContextConnections.Current.FirstOrDefault(d => d.Name == parameters[1]);
         }

         // Entities escaped from markup are turned back into characters. &amp; is replaced last,
         // so that for example "&amp;lt;" becomes "&lt;" and not "<".
         string expression = DecodeExpressionParameterString(encodedExpression).Replace("&gt;", ">").Replace("&lt;", "<").Replace("&amp;", "&");
         try
         {
            object result;
            if (dataContextConnection == null)
            {
               result = entity.Evaluate<object>(expression);
            }
            else
            {
               result = entity.Evaluate<object>(expression, dataContextConnection.DataContext.Environment, (IEnumerable<QueryParameter>)null);
            }

            EntityObject resultEntityObject = result as EntityObject;
            if (resultEntityObject != null)
            {
               // When the result is an entity, its default display property is shown instead of
               // the object itself.
               result = resultEntityObject.GetMember(resultEntityObject.Entity.DefaultDisplayPropertyName);
            }

            return result;

         }
         catch(Exception ex)
         {
            DaldaVia.Common.Logger.Write(LogLevel.Error, "Failure while converting expression '{0}': {1} at\r\n{2}", new object[] { expression, ex.Message, ex.StackTrace });
            // Evaluation errors are logged and the message is shown as the bound value instead of
            // being thrown.
            return ex.Message;
         }
      }

      /// <summary>
      /// Converts a value that is produced by the binding target back to the binding source.
      /// </summary>
      /// <param name="value">The value that is produced by the binding target.</param>
      /// <param name="targetType">The type to convert to.</param>
      /// <param name="parameter">The parameter is not used.</param>
      /// <param name="culture">The culture to use in the converter.</param>
      /// <returns>
      /// A converted value. If the method returns null, the valid null value is used.
      /// </returns>
      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         throw new NotImplementedException();
      }
      #endregion
   }
}
