namespace DaldaVia.UI.Modules.TimesheetCalendar.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using DaldaVia.Data;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Composition;

    /// <summary>
    /// Converter for calculated worked time / {possible time}
    /// </summary>
    public class SelectedMonthToMonthWorkingTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that isn't a Month, including null, shows as an empty string.
            var month = value as Month;

            if (month != null)
            {
                var activeConnection = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>().SelectedDataContextConnection;
                if (activeConnection != null)
                {
                    // The global setting is optional. If the property is missing, or is not a true
                    // bool, the deviation format is shown instead.
                    if (activeConnection.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_ShowAbsoluteWorkingTimeInCalendar"))
                    {
                        var showAbsoluteWorkingTime = activeConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ShowAbsoluteWorkingTimeInCalendar") as bool?;
                        if (showAbsoluteWorkingTime.HasValue && showAbsoluteWorkingTime.Value)
                        {
                            // Absolute form shows worked hours against expected hours, for example
                            // "152.50 / 160.00".
                            return month.TimesheetEntriesMonth.ToString("0.00", culture) + " / " + month.HoursPerMonth.ToString("0.00", culture);
                        }
                    }

                    // Three-section format: +1.5 shows as "+1.50 h", -2 as "-2.00 h", and exactly
                    // zero as "0 h".
                    return month.DeviationHoursPerMonth.ToString("+0.00 h;-0.00 h;0 h", culture);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotImplementedException">Only one way bindings are supported.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
