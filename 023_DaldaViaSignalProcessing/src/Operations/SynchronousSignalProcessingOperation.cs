/*
 * Declares Perform, the single call that computes an operation's output signals from inputs it
 * already holds.
 */
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class SynchronousSignalProcessingOperation : SignalProcessingOperation
    {
        public abstract SignalBase[] Perform();

        public SynchronousSignalProcessingOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }
    }
}
