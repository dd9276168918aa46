/*
 * Two-way binding converter between byte arrays and UTF-8 text; an optional parameter limits how
 * many bytes are decoded.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace DaldaVia.UI.Common.Converters
{
    public class BinaryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var array = value as byte[];

            int nChars = 0;
            
            // An unparsable parameter leaves nChars at zero, and zero or a negative number
            // disables truncation.
            if (parameter != null)
                Int32.TryParse(parameter.ToString(), out nChars);

            if (array != null)
            {
                bool truncated = false;
                if (nChars > 0 && array.Length > nChars)
                {
                    truncated = true;
                    // Truncation counts bytes, not characters: with parameter 5, a 12-byte array
                    // decodes only its first 5 bytes and gets "..." appended. A cut inside a
                    // multi-byte character decodes as a replacement character.
                    array = array.Take(nChars).ToArray();
                }
                return System.Text.Encoding.UTF8.GetString(array) + (truncated ? "..." : String.Empty);
            }

            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as String;
            if(stringValue != null)
            {
                return System.Text.Encoding.UTF8.GetBytes(stringValue);
            }

            return null;     
        }
    }
}
