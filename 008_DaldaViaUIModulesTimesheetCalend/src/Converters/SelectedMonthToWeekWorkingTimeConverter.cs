/*
 * Formats a Month as the week's working time for a one-way binding. When the selected connection's
 * global settings hold APP_ShowAbsoluteWorkingTimeInCalendar set to true, it shows week entries
 * over week hours as "0.00 / 0.00". Otherwise it shows the signed weekly deviation. Without a
 * Month or a selected connection it yields an empty string.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using DaldaVia.Data;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Composition;

    public class SelectedMonthToWeekWorkingTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var month = value as Month;

            if (month != null)
            {
                // The connection is read from the shared view model on every conversion, so a null
                // selection yields the empty string rather than an exception.
                var activeConnection = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>().SelectedDataContextConnection;
                if (activeConnection != null)
                {
                    if (activeConnection.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_ShowAbsoluteWorkingTimeInCalendar"))
                    {
                        var showAbsoluteWorkingTime = activeConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ShowAbsoluteWorkingTimeInCalendar") as bool?;
                        if (showAbsoluteWorkingTime.HasValue && showAbsoluteWorkingTime.Value)
                        {
                            return month.TimesheetEntriesWeek.ToString("0.00", culture) + " / " + month.HoursPerWeek.ToString("0.00", culture);
                        }
                    }

                    // Same three-section format as the day display: 2 gives "+2.00 h", -3.5 gives
                    // "-3.50 h" and zero gives "0 h".
                    return month.DeviationHoursPerWeek.ToString("+0.00 h;-0.00 h;0 h", culture);
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
