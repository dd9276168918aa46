/*
 * Maps a calendar Day to the foreground brush for its header by looking up one of three
 * application resources. Selected days get the header brush, days inside the month get the
 * sub-header brush, and other days get the disabled brush. Values that are not a Day fall back to
 * the sub-header brush, and ConvertBack always throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Converters
{
    public class DayToHeaderColorConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Day day = value as Day;
            if (day != null)
            {
                // Selection is checked before month membership, so a selected day outside the
                // month still gets the header brush.
                if (day.IsSelected)
                {
                    return (Brush)Application.Current.Resources["HeaderFontForeground"];
                }

                if (day.IsInMonth)
                {
                    return (Brush)Application.Current.Resources["SubHeaderFontForeground"];
                }

                return (Brush)Application.Current.Resources["SubHeaderDisabledFontForeground"];
            }

            return (Brush)Application.Current.Resources["SubHeaderFontForeground"];
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
