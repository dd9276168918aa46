/*
 * Turns a boolean into a height: 0.0 hides the element and double.NaN leaves WPF's automatic
 * height. The parameter, when it parses, is an invert flag, so with no parameter false gives 0.0
 * and true gives NaN, and with "True" this is reversed. Unparsable values give NaN, and Instance
 * allows use through x:Static.
 */
using System;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class BooleanToVisibilityPerHeightConverter : IValueConverter
    {
        static BooleanToVisibilityPerHeightConverter instance = new BooleanToVisibilityPerHeightConverter();
        public static BooleanToVisibilityPerHeightConverter Instance
        {
            get { return BooleanToVisibilityPerHeightConverter.instance; }
        }

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool val;

            bool invert = false;
            if (parameter != null)
                bool.TryParse(parameter.ToString(), out invert);

            if (bool.TryParse(value.ToString(), out val) && invert == val)
                return 0.0;

            return double.NaN;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }       
        #endregion
    }
}
