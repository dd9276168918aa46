using System.Threading;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
#if !SILVERLIGHT
using System.Reactive.Linq;
#endif
using All = DaldaVia.Data.DataModel.MultiDuration;

namespace DaldaVia.SignalProcessing.Operations
{
    public class OrOperation : MultiSourceOperation
    {
        public OrOperation(Priority priority, CancellationToken cancellationToken, int sourcesCount)
            : base(priority, cancellationToken, sourcesCount)
        {
        }

        public override SignalBase[] Perform()
        {
            return All.Or(SourcesSignals, SubtractOperation.ExtractTimes, (b, e) => new DurationSignal(b, e), CancellationToken);
        }
    }
}
