/*
 * Holds one loaded position with its local event time, distance, optional accuracy and id.
 */
using System;
using Telerik.Windows.Controls.Map;

namespace DaldaVia.SignalProcessing.Location
{
    public class LatitudeLocation
    {
        public DateTime EventTime { get; set; }
        /// <summary>
        /// Whole seconds since midnight of EventTime; for example, 01:00:30 gives 3630.
        /// </summary>
        public long EventTimeTicks { get { return (this.EventTime.Ticks - this.EventTime.Date.Ticks) / TimeSpan.TicksPerSecond; } }
        public Telerik.Windows.Controls.Map.Location Location { get; set; }
        public double Distance { get; set; }
        public double? Accuracy { get; set; }
        public string Id { get; set; }
    }
}
