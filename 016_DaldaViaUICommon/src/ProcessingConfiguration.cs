/*
 * Holds the processing settings that are serialized as a data contract. TimeSpan values travel as
 * minute or second numbers through proxy properties, and each proxy setter falls back to the
 * constructor's default when its value cannot be turned into a TimeSpan.
 */
using System;
using System.Runtime.Serialization;

namespace DaldaVia.UI.Common
{
    [DataContract]
    public class ProcessingConfiguration
    {
        public ProcessingConfiguration()
        {
            // Defaults: 15-minute breaks, no minimum call length, private Outlook items loaded,
            // recurrences expanded, and a one-minute Outlook polling limit.
            BreakLength = new TimeSpan(0, 15, 0);
            MinimumCallLength = new TimeSpan(0, 0, 0);
            LoadPrivateOutlookCalendarItems = true;
            ExpandOutlookRecurrences = true;
            AdditionalCalendarsToLoad = null;
            OutlookPollingLimit = TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Not serialized itself; BreakLengthMinutes carries it.
        /// </summary>
        public TimeSpan BreakLength { get; set; }

        [DataMember]
        public int BreakLengthMinutes
        {
            // Truncates to whole minutes, so a 90.5-minute break reads back as 90.
            get { return (int) BreakLength.TotalMinutes; }
            set
            {
                try
                {
                    // 90 becomes 1 hour 30 minutes; a value too large for TimeSpan throws and
                    // resets the break to 15 minutes, while negative values are accepted.
                    BreakLength = new TimeSpan(0, value, 0);
                }
                catch (Exception)
                {
                    BreakLength = new TimeSpan(0, 15, 0);
                }
            }
        }

        public TimeSpan MinimumCallLength { get; set; }

        [DataMember]
        public int MinimumCallLengthMinutes
        {
            get { return (int) MinimumCallLength.TotalMinutes; }
            set
            {
                try
                {
                    // An out-of-range minute count resets the minimum to zero.
                    MinimumCallLength = new TimeSpan(0, value, 0);
                }
                catch (Exception)
                {
                    MinimumCallLength = new TimeSpan(0, 0, 0);
                }
            }
        }

        [DataMember, Obsolete]
        public string IpConnectionDetailDisplayExpression { get; set; }

        [DataMember, Obsolete]
        public bool UsePhoneDataFromAllDevices { get; set; }

        [DataMember, Obsolete]
        public bool UseTFSDataFromAllDevices { get; set; }

        [DataMember, Obsolete]
        public bool UseOutlookMailsFromAllDevices { get; set; }

        [DataMember]
        public bool LoadPrivateOutlookCalendarItems { get; set; }

        [DataMember]
        public bool ExpandOutlookRecurrences { get; set; }

        [DataMember]
        public string AdditionalCalendarsToLoad { get; set; }

        public TimeSpan OutlookPollingLimit { get; set; }

        [DataMember]
        public double OutlookPollingLimitSeconds
        {
            // Seconds are kept as a double, so fractions survive a round trip.
            get { return OutlookPollingLimit.TotalSeconds; }
            set
            {
                try
                {
                    // FromSeconds throws for NaN or for values beyond the TimeSpan range, and the
                    // limit then falls back to one minute.
                    OutlookPollingLimit = TimeSpan.FromSeconds(value);
                }
                catch (Exception)
                {
                    OutlookPollingLimit = TimeSpan.FromMinutes(1);
                }
            }
        }
    }
}
