/*
 * Loads signals of one type from one device over a multi-duration through the manager's signal
 * cache and passes them to Target. When a batch of fetches is merged, the cache is first asked to
 * prefetch one span from the earliest begin to the latest end among them, while each fetch still
 * runs separately. Completion is reported only once the asynchronous load calls back.
 */
using System;
using System.Linq;
using System.Threading;
using DataModel = DaldaVia.Data.DataModel; 

namespace DaldaVia.SignalProcessing.Operations
{
    public class SignalFetchOperation : SignalProcessingOperation
    {
        public SignalFetchOperation(Priority priority, CancellationToken cancellationToken,
            DataModel.MultiDuration duration, string signalType, Guid device)
            : base(priority, cancellationToken)
        {
            this.Duration = duration;
            this.SignalType = signalType;
            this.Device = device;
        }

        public DaldaVia.Data.DataModel.MultiDuration Duration { get; private set; }
        public string SignalType { get; private set; }
        public Guid Device { get; private set; }

        public override ProcessingOperation[] MergeOperations(ProcessingOperation[] toMerge, ProcessingManager manager)
        {
            if (toMerge.Length > 0)
            {
                // Example: requests for 09:00–10:00 and 13:00–14:00 prefetch 09:00–14:00, the gap
                // included.
                DateTime min = DateTime.MaxValue;
                DateTime max = DateTime.MinValue;

                // Every operation in the batch must be a SignalFetchOperation; Cast throws
                // otherwise.
                foreach (SignalFetchOperation operation in toMerge.Cast<SignalFetchOperation>())
                {
                    DateTime earliestBegin = operation.Duration.EarliestBegin;
                    DateTime latestEnd = operation.Duration.LatestEnd;
                    if (earliestBegin < min) min = earliestBegin;
                    if (latestEnd > max) max = latestEnd;
                }

                manager.SignalCacheManager.Prefetch(min, max);
            }
            return base.MergeOperations(toMerge, manager);
        }

        public override void DispatchAsynchronousWork(ProcessingManager manager)
        {
            manager.SignalCacheManager.LoadAsync(this.Duration, this.SignalType, this.Device, (signals) =>
            {
                this.Target(this, signals);
                manager.FinishOperation(this);
            });
        }
    }
}
