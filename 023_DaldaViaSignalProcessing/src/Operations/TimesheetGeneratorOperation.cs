/*
 * Requests timesheet durations for a multi-duration from the manager's cache and forwards them to
 * Target unless cancelled. Merging a batch replaces it with one operation at the highest priority
 * covering the earliest begin to the latest end, whose Target gives each original operation only
 * the signals intersecting its own range.
 */
using System;
using System.Linq;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;
using DataModel = DaldaVia.Data.DataModel;
using DaldaVia.Data;

namespace DaldaVia.SignalProcessing.Operations
{
    public class TimesheetGeneratorOperation : SignalProcessingOperation
    {
        public TimesheetGeneratorOperation(Priority priority, CancellationToken cancellationToken, DataModel.MultiDuration multiDuration)
            : base(priority, cancellationToken)
        {
            this.MultiDuration = multiDuration;
        }

        public DataModel.MultiDuration MultiDuration { get; private set; }

        public override void DispatchAsynchronousWork(ProcessingManager manager)
        {
            manager.TimesheetDurationCache.LoadAsync(this.MultiDuration,
                (durations => {
                    if (!this.CancellationToken.IsCancellationRequested)
                        this.Target(this, durations);
                }));

            // The base call reports the operation finished right away, not after the asynchronous
            // load delivers.
            base.DispatchAsynchronousWork(manager);
        }

        public override ProcessingOperation[] MergeOperations(ProcessingOperation[] toMerge, ProcessingManager manager)
        {
            TimesheetGeneratorOperation[] operations = toMerge.Cast<TimesheetGeneratorOperation>().ToArray();

            Priority maxPriority = operations.Max(o => o.Priority);
            DataModel.MultiDuration mergedDurations = new DataModel.MultiDuration(
                operations.Min(o => o.MultiDuration.EarliestBegin),
                operations.Max(o => o.MultiDuration.LatestEnd));
            // One shared token is kept only when every merged operation used the same one;
            // otherwise a new, never-cancelled token is used, so cancelling one original does not
            // stop the merged load.
            CancellationToken[] cancellationTokens = operations.Select(o => o.CancellationToken).Distinct().ToArray();
            CancellationToken cancel = cancellationTokens.Length == 1 ?
                cancellationTokens.Single() : new CancellationTokenSource().Token;

            TimesheetGeneratorOperation mergedOperation = new TimesheetGeneratorOperation(maxPriority, cancel, mergedDurations);

            // Each handler captures its own original, so a 09:00–10:00 request receives only the
            // signals intersecting that hour.
            var handlers = operations
                .Select(o => new Action<ProcessingOperation, SignalBase[]>(
                    (op, signals) => o.Target(op, signals
                        .Cast<DurationSignal>()
                        .Where(s => s.Intersects(o.MultiDuration))
                        .ToArray())))
                .ToList();

            mergedOperation.Target = (o, signals) =>
            {
                handlers.ForEach(h => h(o, signals));
            };

            return new TimesheetGeneratorOperation[] { mergedOperation };
        }
    }
}
