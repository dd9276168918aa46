/*
 * Merges back-to-back window-activity signals into longer spans, splitting where time has a gap or
 * overlap, or where a long enough signal shows another process or window title. Signals are sorted
 * by begin time; pending holds the span being built and end holds the latest signal's end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class WindowInformationSmartFilterOperation : UnaryOperation
    {
        public WindowInformationSmartFilterOperation(Priority priority, CancellationToken cancellationToken,
            int minDurationSeconds)
            : base(priority, cancellationToken)
        {
            this.MinDurationSeconds = minDurationSeconds;
        }

        public int MinDurationSeconds { get; private set; }

        public override SignalBase[] Perform()
        {
            List<DurationSignal> processed = new List<DurationSignal>();
            WindowActiveSignal pending = null;
            DateTime? end = null;

            foreach (var signal in (from s in this.SourceSignals.Cast<WindowActiveSignal>() orderby s.BeginTime select s))
            {
                if (pending == null)
                {
                    pending = signal;
                }
                else if (end.Value != signal.BeginTime // There is a pause between the current and the new signal, so we need to write it down
                    || ((signal.EndTime - signal.BeginTime).TotalSeconds >= this.MinDurationSeconds
                    && (pending.ProcessId != signal.ProcessId ||  pending.WindowTitle != signal.WindowTitle)) // there are different windows
                    )
                {
                    // The span keeps pending's window data but runs to the previous end, absorbing
                    // short switches. Example: with a 10 s minimum, editor 0–60 s, browser 60–65 s
                    // and editor 65–120 s give one editor span 0–120 s.
                    processed.Add(pending.CloneForDuration(pending.BeginTime, end.Value));
                    pending = signal;
                }

                end = signal.EndTime;
            }

            if (pending != null)
                processed.Add(pending.CloneForDuration(pending.BeginTime, end.Value));

            SignalBase[] result = processed.ToArray();
            return result;
        }
    }
}
