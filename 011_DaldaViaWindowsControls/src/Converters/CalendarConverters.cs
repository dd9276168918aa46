// The converters the timesheet calendar's markup uses inline ({converters:Name}): each is its own markup extension.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using DaldaVia.Data;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.Converters
{
    /// <summary>
    /// Base of the converters that are used as markup extensions; they convert one way only.
    /// </summary>
    public abstract class ConverterExtension : MarkupExtension, IValueConverter
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Formats a date. The parameter is a format string, or "{cd: name}" for a named format:
    /// dateformat_date_dayofweek is the day of week with the short date.
    /// </summary>
    public class WpfDateTimeConverter : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return null;
            }

            var format = parameter as string;
            if (format != null && format.StartsWith("{cd:"))
            {
                format = format.Substring(4).TrimEnd('}').Trim() == "dateformat_date_dayofweek" ? "ddd " + culture.DateTimeFormat.ShortDatePattern : null;
            }

            return ((DateTime)value).ToString(format, culture);
        }
    }

    /// <summary>
    /// Visible for the first day of a month, collapsed for the other days.
    /// </summary>
    public class FirstDayOfMonthToVisible : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime && ((DateTime)value).Day == 1 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// The begin time (parameter StartTime) or end time (EndTime) of a timesheet as short time.
    /// </summary>
    public class TimesheetToDateTimeConverter : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var timesheet = value as EntityObject;
            if (timesheet == null)
            {
                return null;
            }

            var time = timesheet.GetMember((string)parameter == "EndTime" ? "EndTime" : "BeginTime", true) as DateTime?;
            return time.HasValue ? time.Value.ToString("t", culture) : null;
        }
    }

    /// <summary>
    /// The grid column of a day of the week in a week that starts on the day given as parameter (Monday).
    /// </summary>
    public class DayOfWeekToGridColumn : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var firstDay = parameter == null ? DayOfWeek.Monday : (DayOfWeek)Enum.Parse(typeof(DayOfWeek), parameter.ToString());
            return ((int)(DayOfWeek)value - (int)firstDay + 7) % 7;
        }
    }

    /// <summary>
    /// Visible when the view mode is the month view and the parameter too, or neither is (the day grids show in
    /// the day and week views).
    /// </summary>
    public class CalendarViewModeConverter : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((CalendarViewMode)value == CalendarViewMode.Month) == ((CalendarViewMode)parameter == CalendarViewMode.Month) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Visible for true, collapsed for false.
    /// </summary>
    public class WpfBooleanToVisibility : ConverterExtension
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
