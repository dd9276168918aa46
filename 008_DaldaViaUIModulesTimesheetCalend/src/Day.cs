using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// A day of the month's calendar grid: its timesheets, and the signal groups its signals are loaded into
    /// (per signal name for the selected device, and per device for the per-device names).
    /// </summary>
    public class Day : TimeUnit
    {
        private bool isSelected;

        public Day(DateTime date, Month month, int monthIndex)
        {
            this.BeginTime = date.Date;
            this.EndTime = this.BeginTime.AddDays(1);
            this.Month = month;
            this.MonthIndex = monthIndex;

            this.SignalGroups = Month.SignalNamesAllDevices.ToDictionary(n => n, n => new SignalGroupContainer());
            var settings = month.TimesheetCalendarViewModel.ApplicationSettings;
            this.DeviceGroups = (month.TimesheetCalendarViewModel.Devices ?? Enumerable.Empty<EntityObject>())
                .Where(d => settings.HiddenDevices == null || !settings.HiddenDevices.Contains(d.ObjectUuid))
                .ToDictionary(d => d, d => new DeviceContainer(this) { SignalGroups = Month.SignalNamesPerDevice.ToDictionary(n => n, n => new SignalGroupContainer()) });
        }

        public Month Month { get; private set; }

        /// <summary>
        /// Position in the 42 days of the month grid (weekday column is the index modulo 7, Monday first).
        /// </summary>
        public int MonthIndex { get; private set; }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public bool IsInMonth
        {
            get { return this.BeginTime.Month == this.Month.BeginTime.Month && this.BeginTime.Year == this.Month.BeginTime.Year; }
        }

        public bool IsToday
        {
            get { return this.BeginTime == DateTime.Today; }
        }

        public Dictionary<string, SignalGroupContainer> SignalGroups { get; private set; }

        public Dictionary<EntityObject, DeviceContainer> DeviceGroups { get; private set; }

        /// <summary>
        /// The month's time timesheets that begin on this day.
        /// </summary>
        public IEnumerable<TimesheetContainer> TimesheetsDay
        {
            get { return this.Month.TimesheetsTime == null ? null : this.Month.TimesheetsTime.Where(t => t.BeginTime.Date == this.BeginTime).ToList(); }
        }

        /// <summary>
        /// The month's duration timesheets of this day.
        /// </summary>
        public IEnumerable<TimesheetContainer> DurationTimesheets
        {
            get { return this.Month.TimesheetsDuration == null ? null : this.Month.TimesheetsDuration.Where(t => t.BeginTime.Date == this.BeginTime).ToList(); }
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
            if (propertyName == "TimesheetsDay")
            {
                this.OnPropertyChanged("DurationTimesheets");
            }
        }

        /// <summary>
        /// Refreshes what depends on the current time.
        /// </summary>
        public void UpdateNow()
        {
            this.OnPropertyChanged("IsToday");
        }
    }
}
