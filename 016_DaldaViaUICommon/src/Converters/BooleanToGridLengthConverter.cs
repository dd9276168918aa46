using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    /// <summary>
    /// Shows (true) or collapses (false) a grid row or column: true gives the length named by the
    /// parameter (e.g. "Auto", "2*", "100"), or one star without a parameter; false gives zero.
    /// </summary>
    public class BooleanToGridLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool) || !(bool)value)
            {
                return new GridLength(0);
            }

            return parameter == null ? new GridLength(1, GridUnitType.Star) : (GridLength)new GridLengthConverter().ConvertFrom(null, CultureInfo.InvariantCulture, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is GridLength && ((GridLength)value).Value > 0;
        }
    }
}
