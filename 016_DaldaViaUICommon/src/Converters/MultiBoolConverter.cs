/*
 * Combines several bound values into one boolean for a MultiBinding. Entries that are not bool are
 * ignored. The parameter picks OR, NAND or AND, and AND is the default for a null or unrecognized
 * parameter.
 */
using System;
using System.Windows.Data;
using System.Linq;
using DaldaVia.UI.Common.Properties;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class MultiBoolConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-bool entries, such as unset values, are filtered out rather than counted as
            // false.
            var collection = values.Where(v => v is bool).Cast<bool>();
            // Only the three spellings listed for each operator match; for example "oR" falls
            // through to AND.
            if (parameter != null && (parameter.Equals("OR") || parameter.Equals("Or") || parameter.Equals("or")))
            {
                return collection.Any(b => b);
            }
            else if (parameter != null && (parameter.Equals("NAND") || parameter.Equals("nand") || parameter.Equals("Nand")))
            {
                // On an empty set, All returns true, so NAND gives false, while AND gives true and
                // OR gives false.
                return !(collection.All(b => b));
            }
            else if (parameter != null && (parameter.Equals("AND") || parameter.Equals("and") || parameter.Equals("And")))
            {
                return collection.All(b => b);
            }
            else
            {
                return collection.All(b => b);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
