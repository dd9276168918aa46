/*
 * Supplies the hierarchical property of a duration signal through a delegate given at
 * construction, instead of a subclass override.
 */
using System;
using System.Threading;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations.Details
{
    public class LambdaRankedKeywordTreeOperation : RankedKeywordTreeOperation
    {
        /// <summary>
        /// Assigned only in the constructor; every GetHierarchicalProperty call goes through it
        /// unchanged.
        /// </summary>
        private Func<DurationSignal, string> selector;

        public LambdaRankedKeywordTreeOperation(Priority priority, CancellationToken cancellationToken,
            Func<DurationSignal, string> selector)
            : base(priority, cancellationToken)
        {
            this.selector = selector;
        }

        public override string GetHierarchicalProperty(DurationSignal signal)
        {
            return this.selector(signal);
        }
    }
}
