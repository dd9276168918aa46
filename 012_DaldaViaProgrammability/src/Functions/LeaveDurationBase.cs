/*
 * Common base of the leave duration functions (vacation and sick leave, in hours or weeks). A
 * leave of a whole day counts the planned hours of work of each of its days that is no legal
 * holiday; a leave of part of a day counts its duration in hours (or its begin to end time). The
 * hours of a day can be converted (into weeks, for example) with the weekly hours of work of the
 * day. Substitute replaces the function call with a CASE WHEN over the duration of each leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    internal abstract class LeaveDurationBase : SelfSubstitutingFunction
    {
        internal LeaveDurationBase() { }

        internal LeaveDurationBase(DataContext context) : base(context) { }

        /// <summary>
        /// Excludes special leaves (the vacation durations count only ordinary vacation).
        /// </summary>
        internal static readonly Func<EntityObject, bool> ExcludeSpecialLeaveFilter = leave => (bool?)leave.GetMember("SpecialLeave", true) == true;

        /// <summary>
        /// The name of the leave entity, e.g. APP_Vacation.
        /// </summary>
        protected abstract string EntityName { get; }

        /// <summary>
        /// Returns the duration of each leave (by its uuid), of one user or of all users, overlapping the given interval.
        /// </summary>
        protected abstract Dictionary<Guid, decimal> ProvideLeaveDurations(Guid? userUuid, DateTime? beginTime, DateTime? endTime);

        /// <summary>
        /// Returns the duration of each leave (by its uuid) of the entity; only the days within beginTime and endTime count when they are given.
        /// </summary>
        internal static Dictionary<Guid, decimal> GetLeaveDurationByLeave(DataContext dc, string entityName, Guid? userUuid, DateTime? beginTime, DateTime? endTime, Func<decimal, DateTime, EntityObject[], decimal> converter, Func<EntityObject, bool> excludeFilter)
        {
            var result = new Dictionary<Guid, decimal>();
            foreach (var leave in GetLeaves(dc, entityName, userUuid, beginTime, endTime, excludeFilter, out var weeklyHoursOfWork, out var legalHolidays))
            {
                var durationByDay = new Dictionary<DateTime, decimal>();
                GetDuration(leave, weeklyHoursOfWork, legalHolidays, beginTime, endTime, durationByDay, converter);
                result[leave.ObjectUuid] = durationByDay.Values.Sum();
            }

            return result;
        }

        /// <summary>
        /// Returns the leave duration of each user (by the user's uuid) per day.
        /// </summary>
        internal static Dictionary<Guid, Dictionary<DateTime, decimal>> GetLeaveDurationByUserAndDay(DataContext dc, string entityName, Guid? userUuid, DateTime? beginTime, DateTime? endTime, Func<decimal, DateTime, EntityObject[], decimal> converter, Func<EntityObject, bool> excludeFilter)
        {
            var result = new Dictionary<Guid, Dictionary<DateTime, decimal>>();
            foreach (var leave in GetLeaves(dc, entityName, userUuid, beginTime, endTime, excludeFilter, out var weeklyHoursOfWork, out var legalHolidays))
            {
                var user = leave.RelationIdentifiers["UserDetail"].Value;
                if (!result.TryGetValue(user, out var durationByDay))
                {
                    durationByDay = new Dictionary<DateTime, decimal>();
                    result.Add(user, durationByDay);
                }

                GetDuration(leave, weeklyHoursOfWork, legalHolidays, beginTime, endTime, durationByDay, converter);
            }

            return result;
        }

        /// <summary>
        /// Adds the duration of one leave per day to durationByDay and returns its sum. weeklyHoursOfWork and legalHolidays are by user uuid.
        /// </summary>
        internal static decimal GetDuration(EntityObject leave, Dictionary<Guid, EntityObject[]> weeklyHoursOfWork, Dictionary<Guid, DateTime[]> legalHolidays, DateTime? beginTime, DateTime? endTime, Dictionary<DateTime, decimal> durationByDay, Func<decimal, DateTime, EntityObject[], decimal> converter = null)
        {
            var user = leave.RelationIdentifiers["UserDetail"] ?? Guid.Empty;
            EntityObject[] userWeeklyHoursOfWork;
            DateTime[] userLegalHolidays;
            weeklyHoursOfWork.TryGetValue(user, out userWeeklyHoursOfWork);
            legalHolidays.TryGetValue(user, out userLegalHolidays);
            userWeeklyHoursOfWork = userWeeklyHoursOfWork ?? new EntityObject[0];
            userLegalHolidays = userLegalHolidays ?? new DateTime[0];

            var begin = (DateTime)leave.GetMember("BeginTime", true);
            var end = (DateTime)leave.GetMember("EndTime", true);
            var hoursByDay = new Dictionary<DateTime, decimal>();
            if ((bool?)leave.GetMember("IsWholeDay", true) == true)
            {
                foreach (var day in TimeEnumerable.IntervalEndRange(begin.Date, end.Date, TimeIntervalType.Day))
                {
                    if (!userLegalHolidays.Contains(day))
                    {
                        hoursByDay[day] = PlannedHoursOfWork.GetHoursOfWork(userWeeklyHoursOfWork, day);
                    }
                }
            }
            else
            {
                hoursByDay[begin.Date] = (decimal?)leave.GetMember("DurationInHours", true) ?? (decimal)(end - begin).Ticks / TimeSpan.TicksPerHour;
            }

            var sum = 0m;
            foreach (var hours in hoursByDay)
            {
                if ((beginTime.HasValue && hours.Key < beginTime.Value.Date) || (endTime.HasValue && hours.Key > endTime.Value) || hours.Value == 0m)
                {
                    continue;
                }

                var value = converter == null ? hours.Value : converter(hours.Value, hours.Key, userWeeklyHoursOfWork);
                durationByDay.TryGetValue(hours.Key, out var before);
                durationByDay[hours.Key] = before + value;
                sum += value;
            }

            return sum;
        }

        private static IEnumerable<EntityObject> GetLeaves(DataContext dc, string entityName, Guid? userUuid, DateTime? beginTime, DateTime? endTime, Func<EntityObject, bool> excludeFilter, out Dictionary<Guid, EntityObject[]> weeklyHoursOfWork, out Dictionary<Guid, DateTime[]> legalHolidays)
        {
            var parameters = new[]
            {
                new QueryParameter("@UserDetailUuid", userUuid),
                new QueryParameter("@BeginTime", beginTime),
                new QueryParameter("@EndTime", endTime),
            };
            var leaves = dc.Select("From L In " + entityName + " Where (@UserDetailUuid = Null Or L.UserDetail = @UserDetailUuid) And (@BeginTime = Null Or L.EndTime >= @BeginTime) And (@EndTime = Null Or :Date(L.BeginTime) <= @EndTime) Select L", parameters)
                .Where(l => l.RelationIdentifiers["UserDetail"].HasValue && (excludeFilter == null || !excludeFilter(l)))
                .RemoveRelationsWithoutPermission("APP_UserDetail")
                .ToArray();

            weeklyHoursOfWork = dc.Select("From W In WeeklyHoursOfWork Where @UserDetailUuid = Null Or W.UserDetail = @UserDetailUuid Select W", parameters)
                .Where(w => w.RelationIdentifiers["UserDetail"].HasValue)
                .GroupBy(w => w.RelationIdentifiers["UserDetail"].Value)
                .ToDictionary(g => g.Key, g => g.ToArray());

            var holidaysByCalendar = dc.Select("From H In LegalHoliday Select H")
                .GroupBy(h => h.RelationIdentifiers["LegalHolidayCalendar"] ?? Guid.Empty)
                .ToDictionary(g => g.Key, g => g.Select(h => ((DateTime)h.GetMember("LegalHolidayDate", true)).Date).ToArray());
            legalHolidays = dc.Select("From U In UserDetail Where @UserDetailUuid = Null Or U.UserDetailUuid = @UserDetailUuid Select U", parameters)
                .ToDictionary(u => u.ObjectUuid, u =>
                {
                    DateTime[] holidays;
                    holidaysByCalendar.TryGetValue(u.RelationIdentifiers["LegalHolidayCalendar"] ?? Guid.Empty, out holidays);
                    return holidays ?? new DateTime[0];
                });

            return leaves;
        }

        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            var statement = function.FindAncestor<AstStatement>();
            var sourceContexts = statement.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);
            var leaveUuidExpression = function.Children[1] as DaldaViaCommonTree;

            Guid? userUuid = null;
            DateTime? beginTime = null;
            DateTime? endTime = null;
            if (function.Children.Count > 2)
            {
                TryGetConstantValue(function.Children[2], sourceContexts, out userUuid);
            }

            if (function.Children.Count > 4)
            {
                beginTime = GetConstantValue<DateTime>(function.Children[3], sourceContexts);
                endTime = GetConstantValue<DateTime>(function.Children[4], sourceContexts);
            }

            return CaseWhenGenerator<decimal>.CreateFromDictionary(statement, sourceContexts, leaveUuidExpression, this.ProvideLeaveDurations(userUuid, beginTime, endTime), 0.0m);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2 && function.Children.Count != 3 && function.Children.Count != 5)
            {
                throw new ArgumentException(this.GetType().Name + " requires 1, 2 or 4 arguments. (Guid leaveUuidExpression[, Guid userUuid[, DateTime beginTime, DateTime endTime]])");
            }

            CheckArgumentType(function.Children[1], "leaveUuidExpression", 1, typeof(Guid?));
            if (function.Children.Count > 2)
            {
                CheckArgumentType(function.Children[2], "userUuid", 2, typeof(Guid?));
            }

            if (function.Children.Count > 4)
            {
                CheckArgumentType(function.Children[3], "beginTime", 3, typeof(DateTime?));
                CheckArgumentType(function.Children[4], "endTime", 4, typeof(DateTime?));
            }

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
    }
}
