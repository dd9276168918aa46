using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// True gives the length given as converter parameter (Auto without one), false a zero length: a row or column shown or hidden.
    /// </summary>
    public class BooleanToGridLengthConverter : IValueConverter
    {
        private static readonly GridLengthConverter lengthConverter = new GridLengthConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool) || !(bool)value)
            {
                return new GridLength(0);
            }
            return parameter == null ? GridLength.Auto : (GridLength)lengthConverter.ConvertFrom(null, CultureInfo.InvariantCulture, parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is GridLength && ((GridLength)value).Value > 0;
        }
    }
}
