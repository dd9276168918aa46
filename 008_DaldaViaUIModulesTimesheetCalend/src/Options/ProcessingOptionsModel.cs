namespace DaldaVia.UI.Modules.TimesheetCalendar.Options
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Options;
    using Configuration = DaldaVia.UI.Common.Properties.Resources;

    /// <summary>
    /// Option page model for processing settings
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ProcessingOptionsModel : OptionPageModel
    {
        private IEnumerable<TimeSpan> minimumPhoneCallDurations;
        private TimeSpan selectedMinimumPhoneCallDuration;

        private IEnumerable<TimeSpan> minimumBreakDurations;
        private TimeSpan selectedMinimumBreakDuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingOptionsModel"/> class.
        /// </summary>
        public ProcessingOptionsModel()
        {
            // Choices offered for the minimum break, from zero to one hour. The value loaded from
            // settings is selected by value equality, so one outside this list has no matching
            // item.
            this.MinimumBreakDurations = new[]
                {
                    new TimeSpan(0, 0, 0),
                    new TimeSpan(0, 1, 0),
                    new TimeSpan(0, 2, 0),
                    new TimeSpan(0, 5, 0),
                    new TimeSpan(0, 10, 0),
                    new TimeSpan(0, 15, 0),
                    new TimeSpan(0, 30, 0),
                    new TimeSpan(0, 45, 0),
                    new TimeSpan(1, 0, 0)
                };

            // Choices offered for the minimum phone call, from zero to ten minutes.
            this.MinimumPhoneCallDurations = new[]
                {
                    new TimeSpan(0, 0, 0),
                    new TimeSpan(0, 1, 0),
                    new TimeSpan(0, 2, 0),
                    new TimeSpan(0, 5, 0),
                    new TimeSpan(0, 10, 0)
                };

            // Setting the selected values after the lists exist means the combo boxes can find a
            // matching item when they bind.
            this.SelectedMinimumBreakDuration = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.BreakLength;
            this.SelectedMinimumPhoneCallDuration = DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.MinimumCallLength;
        }

        /// <summary>
        /// Gets the minimum phone call durations.
        /// </summary>
        /// <value>The minimum phone call durations.</value>
        public IEnumerable<TimeSpan> MinimumPhoneCallDurations
        {
            get
            {
                return this.minimumPhoneCallDurations;
            }

            private set
            {
                this.minimumPhoneCallDurations = value;
                this.OnPropertyChanged("MinimumPhoneCallDurations");
            }
        }

        /// <summary>
        /// Gets or sets the selected minimum phone call duration.
        /// </summary>
        /// <value>The selected minimum phone call duration.</value>
        public TimeSpan SelectedMinimumPhoneCallDuration
        {
            get
            {
                return this.selectedMinimumPhoneCallDuration;
            }

            set
            {
                this.selectedMinimumPhoneCallDuration = value;
                this.OnPropertyChanged("SelectedMinimumPhoneCallDuration");
            }
        }

        /// <summary>
        /// Gets the minimum break durations.
        /// </summary>
        /// <value>The minimum break durations.</value>
        public IEnumerable<TimeSpan> MinimumBreakDurations
        {
            get
            {
                return this.minimumBreakDurations;
            }

            private set
            {
                this.minimumBreakDurations = value;
                this.OnPropertyChanged("MinimumBreakDurations");
            }
        }

        /// <summary>
        /// Gets or sets the selected minimum break duration.
        /// </summary>
        /// <value>The selected minimum break duration.</value>
        public TimeSpan SelectedMinimumBreakDuration
        {
            get
            {
                return this.selectedMinimumBreakDuration;
            }

            set
            {
                this.selectedMinimumBreakDuration = value;
                this.OnPropertyChanged("SelectedMinimumBreakDuration");
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns><c>true</c> if page is valid; otherwise, <c>false</c>.</returns>
        public override bool Save()
        {
            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.BreakLength = this.SelectedMinimumBreakDuration;
            DaldaViaApplication.Current.ApplicationSettings.ProcessingConfiguration.MinimumCallLength = this.SelectedMinimumPhoneCallDuration;

            return false;
        }
    }
}
