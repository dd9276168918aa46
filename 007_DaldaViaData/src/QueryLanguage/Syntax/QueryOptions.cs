/*
 * Per-query options node holding one flag, VersionInfoOnly, set at construction; it has no
 * children.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class QueryOptions : Node
    {
        public QueryOptions(Boolean versionInfoOnly)
        {
            VersionInfoOnly = versionInfoOnly;
        }

        public Boolean VersionInfoOnly { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitQueryOptions(this);
        }
    }
}
