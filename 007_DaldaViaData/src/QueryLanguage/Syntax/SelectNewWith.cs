/*
 * Projection that builds new rows from member declarations, with an optional entity name and row
 * limit. Members are copied into a read-only list at construction. An empty list is accepted,
 * while null throws. Modifier rebuilds it by index and keeps EntityName and TopCount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class SelectNewWith : Select
    {
        public SelectNewWith(IEnumerable<MemberDeclaration> members, string entityName = null, int topCount = -1) : base(topCount)
        {
            if (members == null)
                throw new ArgumentException("members");

            Members = new ReadOnlyCollection<MemberDeclaration>(members.ToArray());
            EntityName = entityName;
        }

        public string EntityName { get; private set; }
        public ReadOnlyCollection<MemberDeclaration> Members { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitSelectNewWith(this);
        }
    }
}
