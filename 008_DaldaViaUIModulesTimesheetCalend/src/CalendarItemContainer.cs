/*
 * Abstract base for timesheet calendar items that expose a begin time, an end time and a duration;
 * each instance fetches the shared calendar view model from the current composition catalog when
 * it is constructed.
 */
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.TimesheetCalendar.Configuration;
using DaldaVia.UI.Modules.TimesheetCalendar.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public abstract class CalendarItemContainer : ViewModel, IDuration
    {
        protected TimesheetCalendarViewModel TimesheetCalendarViewModel { get; private set; }

        public CalendarItemContainer()
        {
            TimesheetCalendarViewModel = CompositionCatalog.Current.GetExportedValue<TimesheetCalendarViewModel>();
        }

        public abstract bool IsSelected { get; }

        public abstract DateTime BeginTime { get; set; }

        public abstract DateTime EndTime { get; set; }

        public abstract decimal? DurationInHours { get; }

        /// <summary>
        /// Exposes the base class's change notification to this assembly, so a value with no
        /// setter, such as IsSelected, can be refreshed from outside.
        /// </summary>
        internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
