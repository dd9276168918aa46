using System;
using System.Globalization;
using System.Windows.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// Shows a model element by its localized friendly name; the view hands in the localizer of its connection.
    /// </summary>
    public class PrepareLocalizerConverter : IValueConverter
    {
        public NameLocalizer Localizer { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var element = value as ModelElement;
            if (element == null || Localizer == null)
            {
                return value;
            }

            return Localizer.GetLocalizedFriendlyName(element, CultureInfo.CurrentUICulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
