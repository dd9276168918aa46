using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
#if !SILVERLIGHT
using System.Reactive.Linq;
#endif
using All = DaldaVia.Data.DataModel.MultiDuration;

namespace DaldaVia.SignalProcessing.Operations
{
    public class ProcessingIntervalGeneratorOperation : SynchronousSignalProcessingOperation
    {
        public ProcessingIntervalGeneratorOperation(Priority priority, CancellationToken cancellationToken, All duration, bool limitUpToNow)
            : base(priority, cancellationToken)
        {
            Duration = duration;
            LimitUpToNow = limitUpToNow;
        }

        public All Duration { get; private set; }
        public bool LimitUpToNow { get; private set; }

        public override void DispatchAsynchronousWork(ProcessingManager manager)
        {
            Task.Factory.StartNew(() =>
            {
                Target(this, Perform());
                manager.FinishOperation(this);
            }, CancellationToken).DebugWriteExceptions();
        }

        public override SignalBase[] Perform()
        {
            var result = (LimitUpToNow ? Duration.And(new All(DateTime.MinValue, DateTime.Now)) : Duration).Durations.Select(d => new DurationSignal(d.BeginTime, d.EndTime)).ToArray();
            return result;
        }
    }
}
