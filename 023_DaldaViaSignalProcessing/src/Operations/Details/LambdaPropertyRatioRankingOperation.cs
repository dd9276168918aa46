/*
 * Lets a caller supply the ranking key as a delegate, so the base ratio ranking groups duration
 * signals by whatever string the delegate returns for each one.
 */
using System;
using System.Threading;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations.Details
{
    public class LambdaPropertyRatioRankingOperation : PropertyRatioRankingOperation
    {
        /// <summary>
        /// Called once per signal while ranking; signals returning equal strings share one entry.
        /// </summary>
        private Func<SignalBase, string> accessor;

        public LambdaPropertyRatioRankingOperation(Priority priority, CancellationToken cancellationToken, Func<SignalBase, string> accessor)
            : base(priority, cancellationToken)
        {
            this.accessor = accessor;
        }

        protected override string GetPropertyValue(SignalBase signal)
        {
            return this.accessor(signal);
        }
    }
}
