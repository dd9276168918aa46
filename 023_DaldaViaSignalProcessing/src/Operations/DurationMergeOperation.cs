/*
 * Joins duration signals separated by gaps of at most MaximumDistance into single spans, then
 * drops spans shorter than MinimumDuration. Signals are sorted by begin time and swept once,
 * tracking the open group's begin and end; a signal starting too far after the group end closes
 * that group and opens a new one. Returns null if cancellation is seen during the sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class DurationMergeOperation : UnaryOperation
    {
        public DurationMergeOperation(Priority priority, CancellationToken cancellationToken,
            TimeSpan maximumDistance, TimeSpan minimumDuration)
            : base(priority, cancellationToken)
        {
            this.MaximumDistance = maximumDistance;
            this.MinimumDuration = minimumDuration;
        }

        public TimeSpan MaximumDistance { get; private set; }
        public TimeSpan MinimumDuration { get; private set; }

        public override SignalBase[] Perform()
        {
            if (this.SourceSignals.Length == 0)
                return SignalBase.EmptyArray;

            DateTime? groupBegin = null;
            DateTime? groupEnd = null;

            List<DurationSignal> merged = new List<DurationSignal>();

            foreach (
                DurationSignal signal in
                    from s in this.SourceSignals.Cast<DurationSignal>() orderby s.BeginTime select s
            )
            {
                if (!groupBegin.HasValue)
                {
                    groupBegin = signal.BeginTime;
                    groupEnd = signal.EndTime;
                }
                else if (signal.BeginTime - groupEnd <= this.MaximumDistance)
                {
                    // The group end only grows, so a short signal nested inside a longer one leaves
                    // it as it is.
                    if (signal.EndTime > groupEnd)
                        groupEnd = signal.EndTime;
                }
                else
                {
                    // Example: with a 1 min distance, 10:00–10:05 and 10:06–10:20 form one group
                    // 10:00–10:20; a signal at 10:30 closes it, and it is kept if 20 min meets
                    // MinimumDuration.
                    if (groupEnd - groupBegin >= this.MinimumDuration)
                        merged.Add(new DurationSignal(groupBegin.Value, groupEnd.Value));

                    groupBegin = signal.BeginTime;
                    groupEnd = signal.EndTime;
                }

                // Checked after each signal, giving null rather than a partial result.
                if (this.CancellationToken.IsCancellationRequested)
                    return null;
            }
            // The last group is kept under the same minimum-duration check.
            if (groupEnd - groupBegin >= this.MinimumDuration)
                merged.Add(new DurationSignal(groupBegin.Value, groupEnd.Value));

            SignalBase[] result = merged.ToArray();
            return result;
        }
    }
}
