/*
 * Wraps a bound string in an AvalonEdit TextDocument so an editor control can display it;
 * conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ICSharpCode.AvalonEdit.Document;

namespace DaldaVia.UI.Modules.Administration.Converters
{
    public class StringToScriptDocumentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;

            // The as-cast gives null both for a null value and for any non-string value, so each
            // of these becomes an empty document.
            if (text == null)
            {
                text = string.Empty;
            }

            return new TextDocument(text);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
