/*
 * Returns a user's overtime either at one effective date or over a start-to-end range, with the
 * overload chosen by the arguments given. Each Prefetch checks its arguments and then loads
 * overtime for the requested users into one dictionary keyed by user uuid. Both Main overloads
 * ignore every argument except the uuid and read that dictionary through GetValue, so a Prefetch
 * must run before them.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Overtime of a given date
    /// </summary>
    internal class Overtime2 : InMemoryFunction
    {
        internal Overtime2(DataContext context) : base(context) { }

        private Dictionary<Guid, decimal> CachedOvertime { get; set; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> userUuid, FunctionParameter<DateTime?> effectiveDate, FunctionParameter<bool?> includeWeights, FunctionParameter<bool?> includeLumpSumOvertime)
        {
            // Covers both a parameter that was not supplied and one whose value is null. Either
            // case throws before any overtime is loaded.
            if (!effectiveDate.HasValue || !effectiveDate.Value.HasValue) throw new ArgumentException("EffectiveDate has to be provided.");
            if (!includeWeights.HasValue || !includeWeights.Value.HasValue) throw new ArgumentException("IncludeWeights has to be provided.");
            if (!includeLumpSumOvertime.HasValue || !includeLumpSumOvertime.Value.HasValue) throw new ArgumentException("IncludeLumpSumOvertime has to be provided.");

            CachedOvertime = Overtime.GetOvertime(Context, userUuid.Value, effectiveDate.Value.Value, includeWeights.Value.Value, includeLumpSumOvertime.Value.Value);
        }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> userUuid, FunctionParameter<DateTime?> startDate, FunctionParameter<DateTime?> endDate, FunctionParameter<bool?> includeWeights, FunctionParameter<bool?> includeLumpSumOvertime)
        {
            if (!startDate.HasValue || !startDate.Value.HasValue) throw new ArgumentException("StartDate has to be provided.");
            if (!endDate.HasValue || !endDate.Value.HasValue) throw new ArgumentException("EndDate has to be provided.");
            if (!includeWeights.HasValue || !includeWeights.Value.HasValue) throw new ArgumentException("IncludeWeights has to be provided.");
            if (!includeLumpSumOvertime.HasValue || !includeLumpSumOvertime.Value.HasValue) throw new ArgumentException("IncludeLumpSumOvertime has to be provided.");

            // Same load as the single-date overload, but over the range from startDate to endDate.
            CachedOvertime = Overtime.GetOvertime(Context, userUuid.Value, startDate.Value.Value, endDate.Value.Value, includeWeights.Value.Value, includeLumpSumOvertime.Value.Value);
        }

        /// <summary>
        /// The date and flag arguments are not read here; they only shaped the cache in Prefetch.
        /// </summary>
        internal decimal? Main(Guid? userUuid, DateTime? effectiveDate, bool? includeWeights, bool? includeLumpSumOvertime)
        {
            return GetValue(userUuid);
        }

        internal decimal? Main(Guid? userUuid, DateTime? startDate, DateTime? endDate, bool? includeWeights, bool? includeLumpSumOvertime)
        {
            return GetValue(userUuid);
        }

        private decimal GetValue(Guid? userUuid)
        {
            decimal overtime = 0;
            // TryGetValue leaves overtime at zero when the uuid is not cached, so a null uuid and
            // an unknown user both return zero.
            if (userUuid.HasValue)
                CachedOvertime.TryGetValue(userUuid.Value, out overtime);

            return overtime;
        }
    }

}
