using System;
using System.Globalization;
using System.Windows.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Splits a text at the separator given as converter parameter ("a;b" with ";" gives a and b); empty parts are dropped.
    /// </summary>
    public class StringSplittingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return text.Split(new[] { (string)parameter }, StringSplitOptions.RemoveEmptyEntries);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var parts = value as string[];
            return parts == null ? null : string.Join((string)parameter, parts);
        }
    }
}
