/*
 * Looks up each user's actual hours of work in a period from a cache. Prefetch, marked OnLoad,
 * loads the hours for all requested users in one call to ActualHoursOfWork.GetActualHoursOfWork.
 * Main only reads that dictionary, so Prefetch must run before Main.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    class ActualHoursOfWork2 : InMemoryFunction
    {
        internal ActualHoursOfWork2(DataContext context) : base(context)
        {
        }

        Dictionary<Guid, decimal> CachedActualHoursOfWork { get; set; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> userUuid, FunctionParameter<DateTime?> beginTime, FunctionParameter<DateTime?> endTime, FunctionParameter<bool?> includeWeights)
        {
            // This global setting decides whether duration-based timesheets count toward the
            // hours, and the cast requires it to hold a bool.
            var includeDurationTimesheets = (bool)Context.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork", true);

            CachedActualHoursOfWork = ActualHoursOfWork.GetActualHoursOfWork(Context, userUuid.Value, beginTime.Value.Value, endTime.Value.Value, includeWeights.Value.Value, includeDurationTimesheets);
        }

        internal decimal? Main(Guid? userUuid, DateTime beginTime, DateTime endTime, bool includeWeights)
        {
            decimal actualHours = new decimal();
            // A null user, or a user who is missing from the cache, yields zero rather than null.
            if (userUuid.HasValue && CachedActualHoursOfWork.TryGetValue(userUuid.Value, out actualHours)) { return actualHours; }
            return new decimal();
        }
    }
}
