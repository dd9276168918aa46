/*
 * Inline set of element expressions, the right operand of In and Not In.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class ExplicitSet : Set
    {
        public ExplicitSet(IEnumerable<Expression> elements)
        {
            Elements = new ReadOnlyCollection<Expression>((elements ?? Enumerable.Empty<Expression>()).ToArray());
        }

        public ReadOnlyCollection<Expression> Elements { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitExplicitSet(this);
        }
    }
}
