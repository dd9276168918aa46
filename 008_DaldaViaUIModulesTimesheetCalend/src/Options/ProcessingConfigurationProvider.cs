/*
 * Builds the configuration for the processing routines from the stored processing settings,
 * turning the "||"-separated calendar string into an array.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    using System;
    using DaldaVia.UI.Common;

    public static class ProcessingConfigurationProvider
    {
        /// <summary>
        /// Gets the configuration for the processing routines.
        /// </summary>
        public static SignalProcessing.ProcessingConfiguration GetConfiguration()
        {
            ProcessingConfiguration conf = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration;
            // Null or empty gives an empty array; empty parts are dropped, so "A||||B" gives "A"
            // and "B".
            var addionalCalendarsToLoad = string.IsNullOrEmpty(conf.AdditionalCalendarsToLoad) ? new string[0] : conf.AdditionalCalendarsToLoad.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

            return new SignalProcessing.ProcessingConfiguration(conf.BreakLength, conf.MinimumCallLength, conf.LoadPrivateOutlookCalendarItems, conf.ExpandOutlookRecurrences, conf.OutlookPollingLimit, addionalCalendarsToLoad);
        }
    }
}
