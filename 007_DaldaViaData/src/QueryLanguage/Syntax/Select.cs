/*
 * Base for projections that holds a row limit: -1 means unlimited, 0 and above set a limit, and
 * anything below -1 throws.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Select : Node
    {
        public Select(int topCount)
        {
            if (topCount < -1)
                throw new ArgumentException("topCount");

            TopCount = topCount;
        }

        public bool IsTopLimited
        {
            get { return TopCount > -1; }
        }

        public int TopCount { get; private set; }
    }
}
