/*
 * Keeps only the duration signals whose length lies within optional inclusive bounds, as a
 * single-input step over the signals its source delivers.
 */
using System;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class DurationFilterOperation : UnaryOperation
    {
        public DurationFilterOperation(Priority priority, CancellationToken cancellationToken,
            TimeSpan? minimumDuration, TimeSpan? maximumDuration)
            : base(priority, cancellationToken)
        {
            this.MinimumDuration = minimumDuration;
            this.MaximumDuration = maximumDuration;
        }

        public TimeSpan? MinimumDuration { get; set; }
        public TimeSpan? MaximumDuration { get; set; }

        public override SignalBase[] Perform()
        {
            // With neither bound set the input array is returned as is, so no cast happens and
            // non-duration signals pass through.
            if (!this.MinimumDuration.HasValue && !this.MaximumDuration.HasValue)
                return this.SourceSignals;

            var mergedSignals = this.SourceSignals.Cast<DurationSignal>();
            if (this.MinimumDuration.HasValue)
                mergedSignals = mergedSignals.Where(d => d.Duration >= this.MinimumDuration.Value);
            if (this.MaximumDuration.HasValue)
                mergedSignals = mergedSignals.Where(d => d.Duration <= this.MaximumDuration.Value);
            SignalBase[] result = mergedSignals.ToArray();
            return result;
        }
    }
}
