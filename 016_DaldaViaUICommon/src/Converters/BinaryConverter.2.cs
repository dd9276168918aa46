/*
 * Shows a byte array as UTF-8 text in a WPF binding and turns edited text back into UTF-8 bytes.
 * The converter parameter can limit how many bytes are shown; a longer array is cut to that length
 * and marked with a trailing ellipsis.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using DaldaVia.UI.Common.Properties;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class BinaryConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            byte[] converted = value as byte[];
            int maxLength = 0;

            if (parameter != null)
            {
                // If the parameter does not parse, TryParse leaves maxLength at 0, which means no
                // limit.
                Int32.TryParse(parameter.ToString(), out maxLength);
            }

            if (converted != null)
            {
                bool largerThanMaxLength = false;
                // The limit counts bytes, not characters. With a limit of 4 and 6 bytes, only the
                // first 4 bytes are decoded, and "..." is appended. A multi-byte character cut at
                // the limit decodes as a replacement character.
                if (maxLength > 0 && converted.Length > maxLength)
                {
                    largerThanMaxLength = true;
                    converted = converted.Take(maxLength).ToArray<byte>();
                }
                return Encoding.UTF8.GetString(converted) + (largerThanMaxLength ? "..." : string.Empty);
            }
            // A null value or one that is not a byte array shows as empty text.
            return string.Empty;

        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string converted = value as string;

            if (converted != null)
            {
                return Encoding.UTF8.GetBytes(converted);
            }
            // Any value that is not a string converts back to null.
            return null;

        }
        #endregion
    }
}
