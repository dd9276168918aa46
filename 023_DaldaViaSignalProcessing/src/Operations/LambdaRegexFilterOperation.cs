using System;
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
    public class LambdaRegexFilterOperation : RegexFilterOperation
    {
        private Func<SignalBase, string> selector;

        public LambdaRegexFilterOperation(Priority priority, CancellationToken cancellationToken, Func<SignalBase, string> selector)
            : base(priority, cancellationToken)
        {
            this.selector = selector;
        }

        public override string FetchPropertyString(SignalBase signal)
        {
            return selector(signal);
        }
    }
}
