/*
 * Drops each source signal whose subclass-chosen property string matches any RemoveIfMatchRegexes
 * pattern, keeping the rest in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DaldaVia.SignalProcessing.SignalTypes;

namespace DaldaVia.SignalProcessing.Operations
{
    public abstract class RegexFilterOperation : UnaryOperation
    {
        public RegexFilterOperation(Priority priority, CancellationToken cancellationToken)
            : base(priority, cancellationToken)
        {
        }

        public List<Regex> RemoveIfMatchRegexes { get; set; }

        public override SignalBase[] Perform()
        {
            // RemoveIfMatchRegexes must be set before Perform runs, since it starts null; the
            // property string is fetched again for each regex tried.
            return (from s in this.SourceSignals
                    where !this.RemoveIfMatchRegexes.Any(r => r.IsMatch(this.FetchPropertyString(s)))
                    select s).ToArray();
        }

        public abstract string FetchPropertyString(SignalBase signal);
    }
}
