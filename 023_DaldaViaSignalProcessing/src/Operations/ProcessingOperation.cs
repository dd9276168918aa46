/*
 * Base for pipeline operations, carrying the priority and cancellation token fixed at
 * construction.
 */
using System.Threading;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class ProcessingOperation
    {
        public ProcessingOperation(Priority priority, CancellationToken cancellationToken)
        {
            this.Priority = priority;
            this.CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken { get; private set; }
        public Priority Priority { get; private set; }

        /// <summary>
        /// Default dispatch runs PerformSynchronousWork inline, then reports completion;
        /// asynchronous overrides report it themselves from their callback or through this base
        /// call.
        /// </summary>
        public virtual void DispatchAsynchronousWork(ProcessingManager manager)
        {
            this.PerformSynchronousWork();
            manager.FinishOperation(this);
        }

        public virtual void PerformSynchronousWork()
        {
        }

        /// <summary>
        /// Default merge returns the batch unchanged, so each operation runs on its own.
        /// </summary>
        public virtual ProcessingOperation[] MergeOperations(ProcessingOperation[] toMerge, ProcessingManager manager)
        {
            return toMerge;
        }
    }
}
