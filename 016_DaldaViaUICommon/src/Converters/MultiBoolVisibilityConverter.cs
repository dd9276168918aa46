/*
 * Combines bound booleans like MultiBoolConverter and maps the result to Visible or Collapsed.
 * Only OR and NAND are recognized; every other parameter, including null, applies AND.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Linq;
using DaldaVia.UI.Common.Properties;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class MultiBoolVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            // Values that are not bool are dropped before combining.
            var collection = values.Where(v => v is bool).Cast<bool>();
            if (parameter != null && (parameter.Equals("OR") || parameter.Equals("Or")|| parameter.Equals("or")))
            {
                result = collection.Any(b => b);
            }
            else if (parameter != null && (parameter.Equals("NAND") || parameter.Equals("nand") || parameter.Equals("Nand")))
            {
                result = !(collection.All(b => b));
            }
            else
            {
                // With no bool values at all, All is true, so the element is shown.
                result = collection.All(b => b);
            }
            // Collapsed is used rather than Hidden, so a false result also frees the element's
            // layout space.
            return result ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
