/*
 * Ranks the distinct values of a signal property by the share of total duration their signals
 * cover. SetSourceReady skips work once cancellation is requested, otherwise builds the ranking in
 * Provide and hands it to Target. Subclasses choose the key through GetPropertyValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations.Details
{
    public abstract class PropertyRatioRankingOperation : DetailProcessingOperation
    {
        public PropertyRatioRankingOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        protected abstract string GetPropertyValue(SignalBase signal);

        public void SetSourceReady(ProcessingOperation operation, SignalBase[] signals)
        {
            if (!this.CancellationToken.IsCancellationRequested)
            {
                Detail detail = this.Provide(signals);
                this.Target(this, detail);
            }
        }

        private Detail Provide(SignalBase[] signals)
        {
            WordRankingData result = new WordRankingData();

            // Every input must be a DurationSignal; Cast throws on any other type.
            DurationSignal[] durationSources = signals.Cast<DurationSignal>().ToArray();
            Dictionary<string, long> tickCounts = new Dictionary<string, long>();
            long totalTicks = 0;
            foreach (var source in durationSources)
            {
                string value = this.GetPropertyValue(source);
                long ticks = source.Duration.Ticks;
                long newCount = ticks;
                if (tickCounts.ContainsKey(value))
                    newCount += tickCounts[value];
                tickCounts[value] = newCount;
                totalTicks += ticks;
            }

            // Example: key A with 30 s and key B with 10 s total 40 s, so A gets 0.75 and B 0.25,
            // each with its summed ticks as a TimeSpan. With no signals the dictionary is empty,
            // so nothing is added despite the zero total.
            double divisor = 1.0 / totalTicks;
            foreach (var order in tickCounts)
                result.Add(order.Key, order.Value * divisor, new TimeSpan(order.Value));

            return result;
        }
    }
}
