/*
 * Returns a user's planned hours of work between two times, served from a dictionary that Prefetch
 * builds once at load. Prefetch checks its arguments, fetches planned hours per user and reduces
 * each entry to one number, which Main looks up by user uuid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Planned hours of a user within a given time range
    /// </summary>
    internal class PlannedHoursOfWork2 : InMemoryFunction
    {
        internal PlannedHoursOfWork2(DataContext context) : base(context) { }

        private Dictionary<Guid, decimal> HoursOfWork { get; set; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> userUuid, FunctionParameter<System.DateTime?> beginTime, FunctionParameter<System.DateTime?> endTime, FunctionParameter<bool?> includeLumpSumOvertime)
        {
            if (!beginTime.HasValue || !beginTime.Value.HasValue) throw new ArgumentException("BeginTime has to be provided.");
            if (!endTime.HasValue || !endTime.Value.HasValue) throw new ArgumentException("EndTime has to be provided.");
            if (!includeLumpSumOvertime.HasValue || !includeLumpSumOvertime.Value.HasValue) throw new ArgumentException("IncludeLumpSumOvertime has to be provided.");

            // When includeLumpSumOvertime is true, the stored value is Hours plus Overtime;
            // otherwise only Hours is kept. For example, 160 hours and 10 overtime store 170, or
            // 160 without the flag.
            HoursOfWork = PlannedHoursOfWork.GetPlannedHoursOfWork(Context, userUuid.Value, beginTime.Value.Value, endTime.Value.Value, includeLumpSumOvertime.Value.Value)
                .ToDictionary(h => h.Key, h => (includeLumpSumOvertime.Value.Value) ? h.Value.Hours + h.Value.Overtime : h.Value.Hours);
        }

        internal decimal? Main(Guid? userUuid, DateTime? beginTime, DateTime? endTime, bool? includeLumpSumOvertime)
        {
            decimal hours = 0;

            // A null uuid or an uncached user leaves hours at zero.
            if (userUuid.HasValue)
                HoursOfWork.TryGetValue(userUuid.Value, out hours);

            return hours;
        }
    }
}
