/*
 * Turns a number into a pixel GridLength for layout bindings and turns a GridLength back into a
 * plain double.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class DoubleToGridLengthConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            double gridHeight = 0;
            double temp = 0;
            // The value is parsed from its string form with the current culture. The value must
            // not be null, and text that does not parse gives a zero-pixel length.
            if (double.TryParse(value.ToString(), out temp))
                gridHeight = temp;
            return new GridLength(gridHeight, GridUnitType.Pixel);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            double result = 0;
            GridLength? gv = value as GridLength?;
            if (gv.HasValue)
                result = gv.Value.Value;
            return result;
        }
        #endregion
    }
}
