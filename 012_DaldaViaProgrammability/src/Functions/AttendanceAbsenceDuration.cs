/*
 * Computes vacation and sick-leave durations from lookups that each function caches in its OnLoad
 * Prefetch, so Prefetch must run before Main reads the cache. VacationDurationInWeeks2 caches
 * week-converted vacation durations, with special leave filtered out, and looks them up by
 * vacation uuid. LeaveDurationInIntervalBase caches durations per user and per day for an entity
 * chosen by a subclass. It sums the days of the requested range. The four subclasses differ only
 * in entity name, in the converter applied to hours and in the exclusion filter.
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
    /// provides vacation duration in weeks based on weekly hours of work.
    /// </summary>
    internal class VacationDurationInWeeks2 : InMemoryFunction
    {
        internal VacationDurationInWeeks2(DataContext context) : base(context) { }

        /// <summary>
        /// Maps a vacation uuid to its duration in weeks. Whichever Prefetch overload runs last
        /// sets it, and both Main overloads read it.
        /// </summary>
        private Dictionary<Guid, decimal> VacationDurations { get; set; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> vacationUuid)
        {
            // The vacationUuid parameter is not read. The cache is loaded for APP_Vacation with
            // ConvertToWeeks and ExcludeSpecialLeaveFilter.
            VacationDurations = LeaveDurationBase.GetLeaveDurationByLeave(Context, "APP_Vacation", null, null, null, LeaveDurationInWeeks.ConvertToWeeks, LeaveDurationBase.ExcludeSpecialLeaveFilter);
        }

        [OnLoad]
        internal void Prefetch(FunctionParameter<Guid?> vacationUuid, FunctionParameter<Guid?> userDetailUuid)
        {
            // Same load as the one-argument overload, except that the user detail uuid is passed
            // through to the query.
            VacationDurations = LeaveDurationBase.GetLeaveDurationByLeave(Context, "APP_Vacation", userDetailUuid.Value, null, null, LeaveDurationInWeeks.ConvertToWeeks, LeaveDurationBase.ExcludeSpecialLeaveFilter);
        }

        internal decimal? Main(Guid? vacationUuid)
        {
            // The user detail does not take part in the lookup; it only shaped the cache in
            // Prefetch.
            return Main(vacationUuid, null);
        }

        internal decimal? Main(Guid? vacationUuid, Guid? userDetailUuid)
        {
            decimal foundDuration;

            // A null vacation uuid, or one absent from the cache, returns zero instead of null.
            if (vacationUuid.HasValue && VacationDurations.TryGetValue(vacationUuid.Value, out foundDuration))
                return foundDuration;

            return decimal.Zero;
        }
    }

    #region In Interval

    /// <summary>
    /// provides leave duration based on weekly hours of work.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Remark on caching of data in this class:<br/>
    /// All functions derived from LeaveDurationInIntervalBase implement the OnLoad method <see cref="Prefetch"/>, which caches the data on load.<br/>
    /// Consequent calls can use the data of the cached dictionary to calculate the result.
    /// </para>
    /// </remarks>
    internal abstract class LeaveDurationInIntervalBase : InMemoryFunction
    {
        internal LeaveDurationInIntervalBase(DataContext context) : base(context) { }

        /// <summary>
        /// The outer key is the user uuid and the inner key is the day. Each value is that day's
        /// leave duration in the subclass's unit.
        /// </summary>
        private Dictionary<Guid, Dictionary<DateTime, decimal>> CachedLeaveDurations { get; set; }
        
        protected abstract string EntityName { get; }
        /// <summary>
        /// Converter handed to the loader along with the day and entity objects. The InHours
        /// subclasses return null here, and the InWeeks subclasses return ConvertToWeeks.
        /// </summary>
        protected abstract Func<decimal, DateTime, EntityObject[], decimal> HoursToUnit { get; }
        /// <summary>
        /// Decides which leave records are left out. The sick-leave subclasses return null, and the
        /// vacation subclasses return ExcludeSpecialLeaveFilter.
        /// </summary>
        protected abstract Func<EntityObject, bool> ExcludeLeave { get; }

        [OnLoad]
        internal void Prefetch(FunctionParameter<DateTime?> beginDate, FunctionParameter<DateTime?> endDate, FunctionParameter<Guid?> userUuid)
        {
            // Both bounds are required because they limit which days are loaded. A missing bound
            // throws before any data is read.
            if (!beginDate.HasValue)
                throw new ArgumentNullException("beginDate");

            if (!endDate.HasValue)
                throw new ArgumentNullException("endDate");

            CachedLeaveDurations = LeaveDurationBase.GetLeaveDurationByUserAndDay(Context, EntityName, userUuid.Value, beginDate.Value, endDate.Value, HoursToUnit, ExcludeLeave);
        }

        internal decimal? Main(DateTime? beginDate, DateTime? endDate, Guid? userUuid)
        {
            // Any missing argument yields zero, so callers always get a number.
            if (!beginDate.HasValue || !endDate.HasValue || !userUuid.HasValue)
                return decimal.Zero;

            Dictionary<DateTime, decimal> foundDict = null;
            decimal totalDuration = default(decimal);

            if (CachedLeaveDurations.TryGetValue(userUuid.Value, out foundDict))
            {
                // Walks each day from beginDate to endDate inclusive and adds the cached value of
                // each day that has one. For example, a three-day range with entries of 8 on the
                // first day and 4 on the last gives 12. If beginDate is after endDate, the loop
                // never runs and the result is zero. Lookups use exact DateTime equality, so a
                // begin value carrying a time of day matches only keys with that same time.
                for (DateTime date = beginDate.Value; date <= endDate.Value; date = date.AddDays(1D))
                {
                    decimal t = default(decimal);
                    if (foundDict.TryGetValue(date, out t))
                        totalDuration += t;
                }
            }

            // Zero when the user has no cached entries.
            return totalDuration;
        }
    }

    /// <summary>
    /// provides sick leave duration based on weekly hours of work.
    /// </summary>
    [InMemory(typeof(decimal?))]
    internal class SickLeaveDurationInIntervalInHours : LeaveDurationInIntervalBase
    {
        internal SickLeaveDurationInIntervalInHours(DataContext context) : base(context) { }

        /// <summary>
        /// Sick leave in hours: no converter and no exclusion filter.
        /// </summary>
        protected override string EntityName { get { return "APP_SickLeave"; } }

        protected override Func<decimal, DateTime, EntityObject[], decimal> HoursToUnit { get { return null; } }

        protected override Func<EntityObject, bool> ExcludeLeave { get { return null; } }
    }

    /// <summary>
    /// provides sick leave duration based on weekly hours of work.
    /// </summary>
    [InMemory(typeof(decimal?))]
    internal class SickLeaveDurationInIntervalInWeeks : LeaveDurationInIntervalBase
    {
        internal SickLeaveDurationInIntervalInWeeks(DataContext context) : base(context) { }

        /// <summary>
        /// Sick leave converted to weeks, with no exclusion filter.
        /// </summary>
        protected override string EntityName { get { return "APP_SickLeave"; } }

        protected override Func<decimal, DateTime, EntityObject[], decimal> HoursToUnit { get { return LeaveDurationInWeeks.ConvertToWeeks; } }

        protected override Func<EntityObject, bool> ExcludeLeave { get { return null; } }
    }

    /// <summary>
    /// provides vacation duration based on weekly hours of work.
    /// </summary>
    [InMemory(typeof(decimal?))]
    internal class VacationDurationInIntervalInHours : LeaveDurationInIntervalBase
    {
        internal VacationDurationInIntervalInHours(DataContext context) : base(context) { }

        /// <summary>
        /// Vacation in hours, leaving out special leave.
        /// </summary>
        protected override string EntityName { get { return "APP_Vacation"; } }

        protected override Func<decimal, DateTime, EntityObject[], decimal> HoursToUnit { get { return null; } }

        protected override Func<EntityObject, bool> ExcludeLeave { get { return LeaveDurationBase.ExcludeSpecialLeaveFilter; } }
    }

    /// <summary>
    /// provides vacation duration based on weekly hours of work.
    /// </summary>
    [InMemory(typeof(decimal?))]
    internal class VacationDurationInIntervalInWeeks : LeaveDurationInIntervalBase
    {
        internal VacationDurationInIntervalInWeeks(DataContext context) : base(context) { }

        /// <summary>
        /// Vacation converted to weeks, leaving out special leave.
        /// </summary>
        protected override string EntityName { get { return "APP_Vacation"; } }

        protected override Func<decimal, DateTime, EntityObject[], decimal> HoursToUnit { get { return LeaveDurationInWeeks.ConvertToWeeks; } }

        protected override Func<EntityObject, bool> ExcludeLeave { get { return LeaveDurationBase.ExcludeSpecialLeaveFilter; } }
    }

    #endregion
}
