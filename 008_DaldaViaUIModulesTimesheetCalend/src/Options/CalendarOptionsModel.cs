namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Options;
    using Configuration = DaldaVia.UI.Common.Properties.Resources;
    using DaldaVia.UI.Modules.TimesheetCalendar.Properties;

    /// <summary>
    /// Option page model for calendar settings
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CalendarOptionsModel : OptionPageModel
    {
        /// <summary>
        /// Times of day held as TimeSpan; Validate requires begin to be no later than end.
        /// </summary>
        private TimeSpan coreBeginTime;
        private TimeSpan coreEndTime;
        private TimeSpan selectedTimesheetSnapInterval;

        /// <summary>
        /// Initializes a new instance of the <see cref="CalendarOptionsModel"/> class.
        /// </summary>
        public CalendarOptionsModel()
        {
            this.CoreBeginTime = DaldaViaApplication.Current.ApplicationSettings.CoreBeginTime;
            this.CoreEndTime = DaldaViaApplication.Current.ApplicationSettings.CoreEndTime;
            this.SelectedTimesheetSnapInterval = DaldaViaApplication.Current.ApplicationSettings.TimesheetSnapInterval;
        }

        /// <summary>
        /// Gets or sets the core timebox begin time
        /// </summary>
        public TimeSpan CoreBeginTime
        {
            get
            {
                return this.coreBeginTime;
            }

            set
            {
                this.coreBeginTime = value;
                this.OnPropertyChanged("CoreBeginTime");
            }
        }

        /// <summary>
        /// Gets or sets the core timebox end time
        /// </summary>
        public TimeSpan CoreEndTime
        {
            get
            {
                return this.coreEndTime;
            }

            set
            {
                this.coreEndTime = value;
                this.OnPropertyChanged("CoreEndTime");
            }
        }

        /// <summary>
        /// Gets the timesheet snap intervals.
        /// </summary>
        /// <value>The timesheet snap intervals.</value>
        public IEnumerable<TimeSpan> AvailableTimesheetSnapIntervals
        {
            get
            {
                // A new array is built on each read, so the selector's items are separate
                // instances; TimeSpan compares by value, so selection still works.
                return new[]
                    {
                        new TimeSpan(0, 1, 0),
                        new TimeSpan(0, 5, 0),
                        new TimeSpan(0, 10, 0),
                        new TimeSpan(0, 15, 0),
                        new TimeSpan(0, 30, 0),
                        new TimeSpan(1, 0, 0)
                    };
            }
        }

        /// <summary>
        /// Gets or sets the selected time interval for the timesheet snap.
        /// </summary>
        /// <value>The selected time interval.</value>
        public TimeSpan SelectedTimesheetSnapInterval
        {
            get
            {
                return this.selectedTimesheetSnapInterval;
            }

            set
            {
                this.selectedTimesheetSnapInterval = value;
                this.OnPropertyChanged("SelectedTimesheetSnapInterval");
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns><c>true</c> if page is valid; otherwise, <c>false</c>.</returns>
        public override bool Save()
        {
            DaldaViaApplication.Current.ApplicationSettings.CoreBeginTime = this.CoreBeginTime;
            DaldaViaApplication.Current.ApplicationSettings.CoreEndTime = this.CoreEndTime;
            DaldaViaApplication.Current.ApplicationSettings.TimesheetSnapInterval = this.SelectedTimesheetSnapInterval;

            return false;
        }

        /// <summary>
        /// Validates the page.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>Validation message.</returns>
        protected override string Validate(string property)
        {
            // Begin and end are checked against each other, whichever one changed, so editing
            // either time reports the error. Equal times are accepted.
            var result = string.Empty;

            if (property == "CoreBeginTime")
            {
                if (this.CoreBeginTime > this.CoreEndTime)
                {
                    result = Resources.CalendarOptions_CoreTimeNotValid;
                }
            }
            else if (property == "CoreEndTime")
            {
                if (this.CoreBeginTime > this.CoreEndTime)
                {
                    result = Resources.CalendarOptions_CoreTimeNotValid;
                }
            }

            return result;
        }
    }
}
