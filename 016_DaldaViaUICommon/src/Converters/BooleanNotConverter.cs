/*
 * Inverts a boolean in both directions, so a two-way binding negates on the way in and on the way
 * back; values are read with bool.TryParse on their text, and anything that doesn't parse yields
 * false.
 */
using System;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class BooleanNotConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val;
            if (bool.TryParse(value.ToString(), out val))
                return !val;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val;
            if (bool.TryParse(value.ToString(), out val))
                return !val;

            return false;
        }       
        #endregion
    }
}
