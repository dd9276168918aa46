/*
 * Formats a DateTime for display, but returns the converter parameter unchanged when the value is
 * DateTime.MinValue or DateTime.MaxValue, so an open-ended limit can show a label supplied by the
 * binding.
 */
using System;
using System.Windows.Data;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup
{
    public class DateTimeStringLimitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.Equals(DateTime.MaxValue) || value.Equals(DateTime.MinValue))
            {
                return parameter;
            }

            // Uses the default ToString, so the thread's current culture applies, not the culture
            // argument.
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
