/*
 * Subquery source that follows a back reference of the enclosing query's alias.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class BackReferenceSource : QuerySource
    {
        public BackReferenceSource(MemberAccess memberAccess)
        {
            if (memberAccess == null)
                throw new ArgumentException("memberAccess");

            MemberAccess = memberAccess;
        }

        public MemberAccess MemberAccess { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitBackReferenceSource(this);
        }
    }
}
