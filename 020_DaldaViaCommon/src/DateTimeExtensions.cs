using System;
using System.Globalization;

namespace DaldaVia.Common
{
    /// <summary>
    /// First and last days of weeks and months, at midnight. Without a first day of the week the
    /// current culture's is used.
    /// </summary>
    public static class DateTimeExtensions
    {
        public static DateTime FirstDayOfWeek(this DateTime date)
        {
            return date.FirstDayOfWeek(CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
        }

        public static DateTime FirstDayOfWeek(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            return date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
        }

        public static DateTime LastDayOfWeek(this DateTime date)
        {
            return date.FirstDayOfWeek().AddDays(6);
        }

        public static DateTime LastDayOfWeek(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            return date.FirstDayOfWeek(firstDayOfWeek).AddDays(6);
        }

        public static DateTime FirstDayOfMonth(this DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime LastDayOfMonth(this DateTime date)
        {
            return date.FirstDayOfMonth().AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// The week of the year (by the current culture's rule) for weeks starting on the given day.
        /// </summary>
        public static int WeekNumber(this DateTime date, DayOfWeek firstDayOfWeek)
        {
            return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CultureInfo.CurrentCulture.DateTimeFormat.CalendarWeekRule, firstDayOfWeek);
        }
    }
}
