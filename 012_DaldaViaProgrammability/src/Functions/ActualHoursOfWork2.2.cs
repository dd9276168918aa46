/*
 * Returns a user's actual hours of work from a dictionary that Prefetch fills once, at load, for
 * the requested users, date range and weighting. Main reads only that dictionary, so Prefetch must
 * run before it. Main ignores its date and weighting arguments.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data.TypeMapping;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Actual working hours of a timeuser
    /// </summary>
    internal class ActualHoursOfWork2 : InMemoryFunction
    {
        internal ActualHoursOfWork2(DataContext context) : base(context) { }

        private Dictionary<Guid, decimal> CachedActualHoursOfWork { get; set; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> userUuid, FunctionParameter<DateTime?> beginTime, FunctionParameter<DateTime?> endTime, FunctionParameter<bool?> includeWeights)
        {
            // The cast requires this global setting to hold a bool. The setting decides whether
            // duration timesheets count towards the hours.
            var includeDurationRecords = (bool)Context.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork");
            CachedActualHoursOfWork = ActualHoursOfWork.GetActualHoursOfWork(Context, userUuid.Value, beginTime.Value.Value, endTime.Value.Value, includeWeights.Value.Value, includeDurationRecords);
        }

        internal decimal? Main(System.Guid? userUuid, System.DateTime beginTime, System.DateTime endTime, bool includeWeights)
        {
            decimal actualHoursOfWork;

            // A null uuid, or a user missing from the cache, yields zero rather than null.
            if (userUuid.HasValue && CachedActualHoursOfWork.TryGetValue(userUuid.Value, out actualHoursOfWork))
                return actualHoursOfWork;

            return decimal.Zero;
        }
    }
}
