/*
 * In-memory query function that returns a user's remaining vacation weeks on a date. Prefetch runs
 * on load and fills a cache keyed by user, then by date, from
 * RemainingVacationWeeks.GetRemainingVacationWeeks. Main reads only that cache, so Prefetch must
 * run first or the cache is null. A lookup uses the exact date if it is present, otherwise the
 * latest cached date before it, otherwise 0.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    [InMemory(typeof(Nullable<decimal>))]
    internal class RemainingVacationWeeks2 : InMemoryFunction
    {
        internal RemainingVacationWeeks2(DataContext context)
            : base(context)
        {
        }

        private Dictionary<Guid, Dictionary<DateTime, decimal>> CachedRemainingVacationWeeks
        {
            get;
            set;
        }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Nullable<Guid>> userUuid, FunctionParameter<Nullable<DateTime>> effectiveDate)
        {
            // Replaces the whole cache on each load; effectiveDate plays no part in fetching.
            this.CachedRemainingVacationWeeks = RemainingVacationWeeks.GetRemainingVacationWeeks(this.Context, userUuid.Value);
        }

        internal Nullable<decimal> Main(Nullable<Guid> userUuid, Nullable<DateTime> effectiveDate)
        {
            // A missing user or date gives 0, not null, even though the return type is nullable.
            if (!(userUuid.HasValue && effectiveDate.HasValue))
                return 0;

            Dictionary<DateTime, decimal> cachedRemainingVacationWeeksOfUser = null;
            if (this.CachedRemainingVacationWeeks.TryGetValue(userUuid.Value, out cachedRemainingVacationWeeksOfUser))
            {
                DateTime effDate = effectiveDate.Value;
                decimal exactMatch;
                if (cachedRemainingVacationWeeksOfUser.TryGetValue(effDate, out exactMatch))
                {
                    return exactMatch;
                }

                /* find the remaining vacation weeks for the date which is the closest
                 * but is before the effectiveDate.*/
                KeyValuePair<DateTime, decimal>? closestByKey = null;
                // A linear scan keeps the latest key not after effDate. For example, keys on the
                // 1st and 20th with effDate on the 15th yield the value for the 1st.
                foreach (var item in cachedRemainingVacationWeeksOfUser)
                {
                    if (item.Key <= effDate)
                    {
                        if (closestByKey == null || closestByKey.Value.Key < item.Key)
                        {
                            closestByKey = item;
                        }
                    }
                }

                if (closestByKey != null)
                {
                    return closestByKey.Value.Value;
                }
            }

            // Reached for an unknown user, or when every cached date is after effDate.
            return 0;
        }
    }
}
