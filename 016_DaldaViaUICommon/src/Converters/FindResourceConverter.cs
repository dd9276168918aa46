/*
 * Looks up an application resource whose key comes from the converter parameter. The key is either
 * the decoded parameter text itself, or the result of evaluating it against the bound entity when
 * it begins with "=". The two static helpers pass straight through to ExpressionConverter, so
 * parameters are encoded with the same scheme that Convert decodes.
 */
using System;
using System.Windows.Data;
using DaldaVia.UI.Common.Properties;
using System.Globalization;
using System.Windows;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class FindResourceConverter : IValueConverter
    {
        /// <summary>
        /// Code a given expression into a string for using it as a parameter for the FindResourceConverter.
        /// </summary>
        public static string EncodeExpressionParameterString(string expression)
        {
            return ExpressionConverter.EncodeExpressionParameterString(expression);
        }

        /// <summary>
        /// Decode string which is produced by EncodeExpressionParameterString
        /// </summary>
        public static string DecodeExpressionParameterString(string encodedExpression)
        {
            return ExpressionConverter.DecodeExpressionParameterString(encodedExpression);
        }


        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // The bound value must be an EntityObject; anything else, null included, throws.
            EntityObject BindingObject = value as EntityObject;
            string parameterText = parameter as string;
            if (BindingObject == null)
            {
                throw new ArgumentException("The provided value is null.", "value");
            }
            if (string.IsNullOrEmpty(parameterText))
            {
                throw new ArgumentException("The provided parameter is null or an empty string.", "value");
            }

            // After decoding, the escaped "&gt;" and "&lt;" sequences are turned back into
            // comparison characters, so expressions can carry them.
            string resourceKey = DecodeExpressionParameterString(parameterText).Replace("&gt;", ">").Replace("&lt;", "<");
            string resourceKeyText = string.Empty;
            if (resourceKey.StartsWith("="))
            {
                // The text after "=" is evaluated as an expression on the bound entity. For
                // example, "=Status" yields the value of that member, whose text then serves as
                // the resource key.
                object evaluationResult = BindingObject.Evaluate<object>(resourceKey.Substring(1));
                EntityObject entityResult = evaluationResult as EntityObject;
                if (entityResult != null)
                {
                    // When the expression yields another entity, its default display property is
                    // used instead of the entity object itself, so the key is readable text.
                    evaluationResult = entityResult.GetMember(entityResult.Entity.DefaultDisplayPropertyName);
                }
                resourceKeyText = evaluationResult.ToString();
            }
            else
            {
                resourceKeyText = resourceKey;
            }

            if (string.IsNullOrEmpty(resourceKeyText))
            {
                throw new ArgumentException("The provided parameter is empty or cannot be converter into a string value.", "parameter");
            }
            // TryFindResource searches the application's resources and returns null rather than
            // throwing when the key is not found.
            return Application.Current.TryFindResource(resourceKeyText);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
