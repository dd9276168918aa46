/*
 * Settings of the Outlook mail tracker: a polling interval of at least one minute.
 */
using System.ComponentModel.Composition;
using System.Runtime.Serialization;

namespace DaldaVia.SignalTracker.Core.OutlookMail
{
    [DataContract]
    [Export(typeof(SignalTrackerBaseConfig))]
    public class OutlookMailSignalTrackerConfig : TimedSignalTrackerConfig
    {
        public override string FriendlyName
        {
            get { return Properties.Resources.OutlookMail_FriendlyName; }
        }

        public override string Description
        {
            get { return Properties.Resources.OutlookMail_Description; }
        }

        /// <summary>
        /// Returns the error text for a setting by name. A null name is also checked against
        /// Interval, so a check of the whole config reports a short interval before any base rule.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                // For example, an interval of 30 seconds returns the too-short message, while 60
                // seconds or more passes on to the base checks.
                if ((columnName == "Interval" || columnName == null) && Interval.TotalSeconds < 60)
                {
                    return Properties.Resources.OutlookMail_IntervalTooShort;
                }

                return base[columnName];
            }
        }
    }
}
