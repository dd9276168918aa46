/*
 * Concatenates the signals from every source into one array, in the order the sources are held,
 * without sorting or removing duplicates.
 */
using System.Linq;
using System.Threading;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public class UnionOperation : MultiSourceOperation
    {
        public UnionOperation(Priority priority, CancellationToken cancellationToken, int sourcesCount)
            : base(priority, cancellationToken, sourcesCount)
        {
        }

        public override SignalBase[] Perform()
        {
            return (from s in this.SourcesSignals
                    from t in s
                    select t).ToArray();
        }
    }
}
