/*
 * Detail whose whole payload is a single TimeSpan.
 */
using System;

namespace DaldaVia.SignalProcessing.Details
{
    public class TimeSpanDetail : Detail
    {
        public TimeSpan TimeSpan { get; set; }
    }
}
