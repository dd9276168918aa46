using System;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    /// <summary>
    /// Stellt die Basisklasse zur Erstellung einer Kalender-Panel für einen Tag dar.
    /// </summary>
    public abstract class DayPanel : Panel
    {
        /// <summary>
        /// Attached per child and registered without metadata, so a child with no value set reads
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.RegisterAttached("StartTime", typeof(DateTime), typeof(DayPanel), null);
        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.RegisterAttached("EndTime", typeof(DateTime), typeof(DayPanel), null);

        /// <summary>
        /// DateTime.Today is read once, when the type initializes. Instances created on a later day
        /// still default to that first date.
        /// </summary>
        public static readonly DependencyProperty DayProperty =
            DependencyProperty.Register("Day", typeof(DateTime), typeof(DayPanel), new PropertyMetadata(DateTime.Today));

        /// <summary>
        /// Ruft den Zeitpunkt ab, der einem bestimmten Punkt im Panel entspricht.
        /// </summary>
        /// <param name="point">Der Punkt im Panel.</param>
        /// <returns>Der <see cref="DateTime"/>.</returns>
        public abstract DateTime GetTime(Point point);

        public DateTime Day
        {
            get { return (DateTime)GetValue(DayProperty); }
            set { SetValue(DayProperty, value); }
        }

        public static void SetStartTime(DependencyObject obj, DateTime dateTime)
        {
            obj.SetValue(StartTimeProperty, dateTime);
        }

        public static DateTime GetStartTime(DependencyObject obj)
        {
            return (DateTime)obj.GetValue(StartTimeProperty);
        }

        public static void SetEndTime(DependencyObject obj, DateTime dateTime)
        {
            obj.SetValue(EndTimeProperty, dateTime);
        }

        public static DateTime GetEndTime(DependencyObject obj)
        {
            return (DateTime)obj.GetValue(EndTimeProperty);
        }
    }
}
