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
    public class AndOperation : MultiSourceOperation
    {
        public AndOperation(Priority priority, CancellationToken cancellationToken, int sourcesCount)
            : base(priority, cancellationToken, sourcesCount)
        {
        }

        public override SignalBase[] Perform()
        {
            var result = All.And(SourcesSignals, SubtractOperation.ExtractTimes, (b, e) => new DurationSignal(b, e), CancellationToken);
            
            return result;
        }
    }
}
