/*
 * Base for single-input steps: SourceReady stores the delivered signals, runs Perform on a new
 * task, and passes its result to Target only when that task completes normally.
 */
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using TaskExtensions = DaldaVia.Common.TaskExtensions;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class UnaryOperation : SynchronousSignalProcessingOperation
    {
        public UnaryOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public SignalBase[] SourceSignals { get; private set; }

        public void SourceReady(ProcessingOperation source, SignalBase[] signals)
        {
            if (!this.CancellationToken.IsCancellationRequested)
            {
                // Perform reads SourceSignals when its task runs, not when it is started, so the
                // field must still hold this input at that point.
                this.SourceSignals = signals;
                TaskExtensions.DebugWriteExceptions(TaskExtensions.DebugWriteExceptions(Task.Factory.StartNew(this.Perform, this.CancellationToken))
                    .ContinueWith(x => this.Target(this, x.Result), TaskContinuationOptions.OnlyOnRanToCompletion));
            }
        }
    }
}
