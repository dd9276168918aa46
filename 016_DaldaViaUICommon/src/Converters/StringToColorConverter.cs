/*
 * Converts colour text to a colour and back through Media.ColorConverter. Null input, and any text
 * the conversion rejects, gives null because exceptions are swallowed; ConvertBack only handles
 * values that are a Color.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace DaldaVia.UI.Common.Converters
{
    public class StringToColorConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {

                string v = value.ToString();
                try
                {
                    return Media.ColorConverter.ConvertFromString(v);
                }
                catch { }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed Color unboxes to Color? through as; any other type gives an empty Color? and
            // so null.
            Color? v = value as Color?;


            if (v.HasValue)
            {
                try
                {
                    return Media.ColorConverter.ConvertToString(v.Value);
                }
                catch { }
            }
            return null;
        }
        #endregion
    }
}
