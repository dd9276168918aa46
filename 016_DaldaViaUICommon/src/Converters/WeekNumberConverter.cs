/*
 * Shows a date as a week-of-year label and parses text back into a DateTime. The week number uses
 * the current UI culture's calendar, weeks starting on Monday, and the week rule from the
 * application settings. The result is inserted into the resource format string
 * WeekNumberFormatString.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Threading;
using DaldaVia.UI.Common.Properties;

namespace DaldaVia.UI.Common.Converters
{
    public class WeekNumberConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            DateTime? date = value as DateTime?;

            // A null or non-DateTime value shows as empty text.
            if (date == null || !date.HasValue)
            {
                return string.Empty;
            }

            try
            {
                CalendarWeekRule firstFourDayWeek = System.Globalization.CalendarWeekRule.FirstFourDayWeek;
                // The FirstFourDayWeek default is always replaced by the rule from the application
                // settings.
                firstFourDayWeek = DaldaViaApplication.Current.ApplicationSettings.CalendarWeekRule;
                return String.Format(DaldaVia.UI.Common.Properties.Resources.WeekNumberFormatString, Thread.CurrentThread.CurrentUICulture.Calendar.GetWeekOfYear(date.Value, firstFourDayWeek, DayOfWeek.Monday));
            }
            catch
            {
                // Any failure, including missing application settings, is rethrown as
                // InvalidOperationException without the inner exception.
                throw new InvalidOperationException("The DateTime object could not be formatted into the specified format.");
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            string converted = value as string;
            string format = parameter as string;
            if (converted == null)
            {
                return value;
            }
            // ConvertBack needs both a string value and a non-null parameter; otherwise the value
            // is passed back unchanged.
            if (format == null)
            {
                return value;
            }

            try
            {
                // The text is parsed as a full date in the current UI culture, not as a week
                // number. Text that fails to parse is returned unchanged.
                return DateTime.Parse(converted, Thread.CurrentThread.CurrentUICulture.DateTimeFormat);
            }
            catch
            {
                return value;
            }
        }

        #endregion
    }
}
