/*
 * Reports whether the bound enum value has the flag given as parameter; both must be enum
 * instances of the same type, since the casts and Enum.HasFlag throw otherwise.
 */
using System;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class EnumFlagToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Enum)value).HasFlag((Enum)parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
