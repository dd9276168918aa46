using System;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// A processed signal as the calendar shows it, from its first to its last instant.
    /// </summary>
    public class SignalContainer
    {
        public SignalContainer(SignalBase signal)
        {
            this.Signal = signal;
        }

        public SignalBase Signal { get; private set; }

        public DateTime BeginTime
        {
            get { return this.Signal.MinExtent; }
        }

        public DateTime EndTime
        {
            get { return this.Signal.MaxExtent; }
        }
    }
}
