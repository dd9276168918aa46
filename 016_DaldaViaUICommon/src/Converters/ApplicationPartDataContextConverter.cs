/*
 * Binding converter that walks up from the bound element to the nearest ApplicationPart and yields
 * that part's DataContextConnection, or null when there is none.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Common.Converters
{
    /// <summary>
    /// The class returns the data context from the closest application part
    /// </summary>
    public class ApplicationPartDataContextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visual = value as DependencyObject;

            if (value != null)
            {
                var appPart = visual.FindAncestor(typeof (ApplicationPart), true) as ApplicationPart;

                if (appPart != null)
                    return appPart.DataContextConnection;
            }

            // Both a null value and a missing ApplicationPart ancestor end here with null.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way only; converting back always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
