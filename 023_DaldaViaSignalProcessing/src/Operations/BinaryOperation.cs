/*
 * Waits for two input signal arrays, left and right, each handed over by its own setter, and runs
 * the subclass's Perform on a background task once both are present. The result reaches Target
 * only if that task runs to completion.
 */
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class BinaryOperation : SynchronousSignalProcessingOperation
    {
        public BinaryOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public SignalBase[] LeftSignals { get; private set; }

        public SignalBase[] RightSignals { get; private set; }

        private int performStarted;

        public void SetLeftReady(ProcessingOperation source, SignalBase[] signals)
        {
            LeftSignals = signals;

            CheckReady();
        }

        public void SetRightReady(ProcessingOperation source, SignalBase[] signals)
        {
            RightSignals = signals;

            CheckReady();
        }

        private void CheckReady()
        {
            // The compare-exchange lets exactly one caller move performStarted from 0 to 1, so
            // Perform starts at most once even if both setters race or one is called again.
            if (LeftSignals != null && RightSignals != null && Interlocked.CompareExchange(ref performStarted, 1, 0) == 0)
            {
                // If cancellation is already requested here, nothing runs and Target is never
                // called, and the flag stays set so no later call retries.
                if (!CancellationToken.IsCancellationRequested)
                    Task.Factory.StartNew(Perform, CancellationToken).DebugWriteExceptions().ContinueWith(
                        x => Target(this, x.Result), TaskContinuationOptions.OnlyOnRanToCompletion).DebugWriteExceptions();
            }
        }
    }
}
