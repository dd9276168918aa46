using System;
using DaldaVia.SignalProcessing.Details;

namespace DaldaVia.SignalProcessing
{
    /// <summary>
    /// Configuration for the signal processing.
    /// </summary>
    public class ProcessingConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingConfiguration"/> class.
        /// </summary>
        public ProcessingConfiguration()
            : this(TimeSpan.FromMinutes(10), TimeSpan.Zero, true, true, TimeSpan.FromMinutes(1), new string[0])
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessingConfiguration"/> class.
        /// </summary>
        /// <param name="breakLength">Break length.</param>
        /// <param name="minimumCallLength">Minimum call length</param>
        /// <param name="loadPrivateOutlookCalendarItems">If set to <c>true</c> load private outlook calendar items.</param>
        /// <param name="expandOutlookRecurrences">If set to <c>true</c> expand outlook recurrences.</param>
        /// <param name="outlookPollingLimit">Outlook polling limit.</param>
        /// <param name="additionalCalendars">Additional calendars.</param>
        public ProcessingConfiguration(TimeSpan breakLength, TimeSpan minimumCallLength,  bool loadPrivateOutlookCalendarItems, bool expandOutlookRecurrences, TimeSpan outlookPollingLimit, string[] additionalCalendars)
        {
            // Stored as given, with no range checks. The default constructor uses a 10-minute
            // break, no minimum call length, both Outlook flags on, a 1-minute polling limit and
            // no extra calendars.
            BreakLength = breakLength;
            LoadPrivateOutlookCalendarItems = loadPrivateOutlookCalendarItems;
            ExpandOutlookRecurrences = expandOutlookRecurrences;
            // The array is stored by reference, so later changes by the caller are visible here.
            AdditionalCalendars = additionalCalendars;
            OutlookPollingLimit = outlookPollingLimit;
            MinimumCallLength = minimumCallLength;
        }

        /// <summary>
        /// Gets the break length which is required between an <see cref="SegmentDetail"/> to be split in two or an <see cref="SegmentDetail"/> is counted as break.
        /// </summary>
        /// <value>The break length.</value>
        public TimeSpan BreakLength { get; private set; }

        /// <summary>
        /// Gets a value indicating the lwower limit of phone call lengths to be counted.
        /// </summary>
        /// <value>The minimum call length.</value>
        public TimeSpan MinimumCallLength { get; private set; }

        /// <summary>
        /// Gets a value indicating limit of outlook items to be polled per request.
        /// </summary>
        /// <value>The outlook polling limit.</value>
        public TimeSpan OutlookPollingLimit { get; private set; }

        /// <summary>
        /// Gets a value indicating whether private calendar items shall be loaded in <see cref="OutlookCalendarItemsLoader"/>.
        /// </summary>
        /// <value><c>true</c> if load private calendar items; otherwise, <c>false</c>.</value>
        public bool LoadPrivateOutlookCalendarItems { get; private set; }

        /// <summary>
        /// Gets a value indicating whether recurring appointments shall be expanded in <see cref="OutlookCalendarItemsLoader"/>.
        /// </summary>
        /// <value><c>true</c> if expand recurrences; otherwise, <c>false</c>.</value>
        public bool ExpandOutlookRecurrences { get; private set; }

        /// <summary>
        /// Gets the list of additional calendars to load from outlook in <see cref="OutlookCalendarItemsLoader"/>.
        /// </summary>
        /// <value>The additional calendars.</value>
        public string[] AdditionalCalendars { get; private set; }
    }
}
