/*
 * Dotted member path node made of segment names plus an optional alias. The segments are copied
 * into a read-only array at construction, so later changes to the caller's sequence never reach
 * the node; a null sequence throws.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class MemberAccess : Expression
    {
        public MemberAccess(System.Collections.Generic.IEnumerable<string> segments, string alias = null)
        {
            if (segments == null)
                throw new ArgumentException("segments");

            Alias = alias;
            Segments = new ReadOnlyCollection<string>(segments.ToArray());
        }

        public string Alias { get; private set; }

        public ReadOnlyCollection<string> Segments { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitMemberAccess(this);
        }
    }
}
