/*
 * Serializable settings for timed trackers. Interval defaults to one minute, autostart is on, and
 * validation accepts an Interval above 0 ms and at most one hour. A WPF editor is bound to the
 * object.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.SignalTracker
{
    [DataContract]
    public abstract class TimedSignalTrackerConfig : SignalTrackerBaseConfig
    {
        private TimeSpan interval;

        protected TimedSignalTrackerConfig()
        {
            interval = new TimeSpan(0, 1, 0);
            this.Autostart = true;
        }

        protected TimedSignalTrackerConfig(TimeSpan timeSpan)
        {
            this.Autostart = true;
            // Going through the property raises PropertyChanged for Interval, which the
            // parameterless constructor skips by writing the field.
            this.Interval = timeSpan;
        }

        [DataMember]
        public TimeSpan Interval
        {
            get { return interval; }
            set 
            {
                interval = value;
                this.OnPropertyChanged("Interval");
            }
        }

        public override FrameworkElement ConfigurationUI
        {
            get
            {
                // A new editor is created on each get and bound to this instance.
                TimedSignalTrackerConfigUI configUI = new TimedSignalTrackerConfigUI();
                configUI.DataContext = this;
                return configUI;
            }
        }

        public override string this[string columnName]
        {
            get
            {
                string result = null;
                if (columnName == "Interval" || columnName == null)
                {
                    // Exactly one hour passes, since TotalHours is 1 and not above 1; 90 minutes
                    // gives 1.5 and is too big. A null column name runs the same check.
                    if (Interval.TotalHours > 1)
                    {
                        result = Properties.Resources.Timed_IntervalTooBig;
                    }

                    if (Interval.TotalMilliseconds <= 0)
                    {
                        result = Properties.Resources.Timed_IntervalTooSmall;
                    }
                }
                return result;
            }
        }
    }
}
