/*
 * Collects one signal array per incoming source call and, once SourcesCount arrays have arrived,
 * runs the subclass's Perform on a background task, passing its result to Target on success.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class MultiSourceOperation : SynchronousSignalProcessingOperation
    {
        public MultiSourceOperation(Priority priority, CancellationToken cancellationToken, int sourcesCount)
            : base(priority, cancellationToken)
        {
            SourcesSignals = new List<SignalBase[]>();
            SourcesCount = sourcesCount;
        }

        public int SourcesCount { get; private set; }
 
        protected List<SignalBase[]> SourcesSignals { get; private set; }

        public void SourceReady(ProcessingOperation source, SignalBase[] signals)
        {
            // Sources may report from different threads, so adding and counting happen under one
            // lock.
            lock (SourcesSignals)
            {
                SourcesSignals.Add(signals);

                // Equality fires once: with sourcesCount 3 the third call starts work and a fourth
                // does not; with 0 it never starts. Arrays are kept in arrival order, not per
                // source, so repeated calls from one source count separately.
                if (SourcesSignals.Count == SourcesCount)
                {
                    if (!CancellationToken.IsCancellationRequested)
                        Task.Factory.StartNew(Perform, CancellationToken)
                            .DebugWriteExceptions()
                            .ContinueWith(
                                x => Target(this, x.Result), TaskContinuationOptions.OnlyOnRanToCompletion)
                            .DebugWriteExceptions();
                }
            }
        }
    }
}
