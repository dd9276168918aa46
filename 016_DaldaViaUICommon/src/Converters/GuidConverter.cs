/*
 * Shows a Guid as text and parses edited text back into a Guid. Empty text maps to null, and
 * unparsable text is handed back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace DaldaVia.UI.Common.Converters
{
    public class GuidConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            Guid? guid = value as Guid?;
            if (!guid.HasValue)
            {
                // A null or non-Guid value displays as empty text.
                return string.Empty;
            }
            return guid.ToString();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string guidString = value as string;
            if (string.IsNullOrEmpty(guidString))
            {
                return null;
            }
            try
            {
                return Guid.Parse(guidString);
            }
            catch
            {
                // On a parse failure the original string is returned instead of a Guid.
                return value;
            }
        }
        #endregion
    }
}
