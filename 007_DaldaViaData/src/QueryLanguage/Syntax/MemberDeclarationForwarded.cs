/*
 * Projection member that forwards an existing member path unchanged. A null path throws, so
 * MemberAccess is never null and Modifier can always descend into it.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class MemberDeclarationForwarded : MemberDeclaration
    {
        public MemberDeclarationForwarded(MemberAccess access)
        {
            if (access == null)
                throw new ArgumentException("access");

            this.MemberAccess = access;
        }

        public MemberAccess MemberAccess { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitMemberDeclarationForwarded(this);
        }
    }
}
