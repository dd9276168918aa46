/*
 * Keeps the source signals for which a caller-given predicate returns true, preserving their input
 * order.
 */
using System;
using System.Linq;
using System.Threading;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class LambdaFilterOperation : UnaryOperation
    {
        public LambdaFilterOperation(Priority priority, CancellationToken cancellationToken, Func<SignalBase, bool> predicate)
            : base(priority, cancellationToken)
        {
            this.Predicate = predicate;
        }

        public Func<SignalBase, bool> Predicate { get; private set; }

        public override SignalBase[] Perform()
        {
            // The predicate runs once per signal on the task UnaryOperation starts, so it must
            // tolerate being called off the caller's thread.
            return (from s in this.SourceSignals
                    where this.Predicate(s)
                    select s).ToArray();
        }
    }
}
