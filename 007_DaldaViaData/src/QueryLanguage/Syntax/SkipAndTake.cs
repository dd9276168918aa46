/*
 * Paging node that stores skip and take counts as given. There are no range checks, so negative
 * values are kept unchanged.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class SkipAndTake : Node
    {
        public SkipAndTake(Int32 skip, Int32 take)
        {
            Skip = skip;
            Take = take;
        }

        public Int32 Skip
        {
            get; private set;
        }

        public Int32 Take
        {
            get; private set;
        }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitSkipAndTake(this);
        }
    }
}
