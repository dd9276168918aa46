/*
 * Computes a user's planned working hours, their share of monthly lump-sum overtime and their
 * working-day count from weekly-hours-of-work records, legal holidays, vacations and sick leaves.
 * It also provides a query-language function that is replaced by a precomputed expression. The
 * query entry points each load all four record kinds for the range. They group the rows by user,
 * and holidays by calendar uuid (Guid.Empty for holidays without a calendar). Each user's slices
 * go to the private per-user method, which picks the holidays of that user's calendar and calls
 * the single-user calculation. Substitute runs this when the query is built, so its date and flag
 * arguments must be constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DayOfWeek = System.DayOfWeek;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Query function whose four arguments sit at children 1 to 4: user uuid expression, begin
    /// date, end date and the lump-sum overtime flag; Substitute replaces the call with a case-when
    /// over user uuids.
    /// </summary>
    class PlannedHoursOfWork : SelfSubstitutingFunction
    {
        internal PlannedHoursOfWork()
        {
        }

        internal PlannedHoursOfWork(DataContext context)
            : base(context)
        {

        }

        /// <exception cref="ArgumentException">Thrown if times are not provided as dates without an time component.</exception>
        public static PlannedHours GetPlannedHoursOfWorkSingleUser(EntityObject userDetail, IEnumerable<EntityObject> legalHolidays, IEnumerable<EntityObject> vacations, IEnumerable<EntityObject> sickLeaves, IEnumerable<EntityObject> weeklyHoursOfWork, DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime)
        {
            // Both bounds must be at midnight, because days are matched by exact DateTime against
            // the midnight days yielded by the enumeration; any time of day throws instead of
            // silently matching nothing.
            if (beginTime.TimeOfDay.Ticks != 0)
            {
                throw new ArgumentException("Only a date can be provided.", nameof(beginTime));
            }

            if (endTime.TimeOfDay.Ticks != 0)
            {
                throw new ArgumentException("Only a date can be provided.", nameof(endTime));
            }

            var result = new PlannedHours();

            // An inverted range returns the fresh result with zero Hours, zero Overtime and zero
            // WorkingDays.
            if (beginTime > endTime)
            {
                return result;
            }

            HashSet<DateTime> wholeDayVacations = null;
            HashSet<DateTime> wholeDaySickLeaves = null;

            Dictionary<DateTime, EntityObject[]> partDayVacations = null;
            Dictionary<DateTime, EntityObject[]> partDaySickLeaves = null;

            // The holiday set is null when no holidays were passed, and the null-conditional
            // checks in the day loop then skip the holiday test.
            HashSet<DateTime> legalHolidayDates = legalHolidays == null ? null : new HashSet<DateTime>(legalHolidays.Select(l => (DateTime?)l.GetMember("LegalHolidayDate")).Select(l => l.Value));

            if (vacations != null && vacations.Any())
            {
                EntityObject[] wholeDayVacationEntityArray = null;
                EntityObject[] partDayVacationEntityArray = null;

                // This is a single user context, there is only one calendar
                var vacationsByIsWholeDays = vacations.GroupBy(v => (bool) v.GetMember("IsWholeDay")).ToDictionary(g => g.Key, g => g.ToArray());
                // TryGetValue leaves an array null when no entry of that kind exists, which the
                // null checks below rely on.
                vacationsByIsWholeDays.TryGetValue(true, out wholeDayVacationEntityArray);
                vacationsByIsWholeDays.TryGetValue(false, out partDayVacationEntityArray);

                if (wholeDayVacationEntityArray != null)
                {
                    // Each whole-day vacation is expanded into the days IntervalEndRange yields at
                    // day resolution between its BeginTime and EndTime, so a multi-day vacation
                    // removes each of those days entirely.
                    wholeDayVacations = new HashSet<DateTime>(wholeDayVacationEntityArray.SelectMany(v => TimeEnumerable.IntervalEndRange(((DateTime?)v.GetMember("BeginTime")).Value, ((DateTime?)v.GetMember("EndTime")).Value, TimeIntervalType.Day, DayOfWeek.Sunday)));
                }

                if (partDayVacationEntityArray != null)
                {
                    // Part-day vacations are keyed by the date of their BeginTime, so each one is
                    // charged only against the day it starts.
                    partDayVacations = partDayVacationEntityArray.GroupBy(v => ((DateTime?) v.GetMember("BeginTime")).Value.Date)
                        .ToDictionary(g => g.Key, g => g.ToArray());
                }
            }

            if (sickLeaves != null && sickLeaves.Any())
            {
                EntityObject[] wholeDaySickLeaveEntityArray = null;
                EntityObject[] partDaySickLeaveEntityArray = null;

                // This is a single user context, there is only one calendar
                var sickLeavesByIsWholeDays = sickLeaves.GroupBy(v => (bool)v.GetMember("IsWholeDay")).ToDictionary(g => g.Key, g => g.ToArray());
                sickLeavesByIsWholeDays.TryGetValue(true, out wholeDaySickLeaveEntityArray);
                sickLeavesByIsWholeDays.TryGetValue(false, out partDaySickLeaveEntityArray);

                if (wholeDaySickLeaveEntityArray != null)
                {
                    // Whole-day sick leaves are expanded to single days exactly as the whole-day
                    // vacations above.
                    wholeDaySickLeaves = new HashSet<DateTime>(wholeDaySickLeaveEntityArray.SelectMany(v => TimeEnumerable.IntervalEndRange(((DateTime?)v.GetMember("BeginTime")).Value, ((DateTime?)v.GetMember("EndTime")).Value, TimeIntervalType.Day, DayOfWeek.Sunday)));
                }

                if (partDaySickLeaveEntityArray != null)
                {
                    // Part-day sick leaves are keyed by their start date like part-day vacations,
                    // but their hours are later taken from EndTime minus BeginTime instead of a
                    // stored duration.
                    partDaySickLeaves = partDaySickLeaveEntityArray.GroupBy(v => ((DateTime?)v.GetMember("BeginTime")).Value.Date)
                        .ToDictionary(g => g.Key, g => g.ToArray());
                }
            }

            var workingDaysHashSet = new HashSet<DateTime>();
            var calendarResolution = TimeIntervalType.Day;

            // The loop covers whole months, from the first day of beginTime's month through the
            // last day of endTime's month. For example, a range from the 10th of one month to the
            // 5th of the next walks both months completely. The per-month working-day counts
            // needed for lump-sum overtime therefore see every day of each month, while hours are
            // only summed inside the range.
            var enumerationStart = new DateTime(beginTime.Year, beginTime.Month, 1);
            var monthTemp = new DateTime(endTime.Year, endTime.Month, 1); 
            // Adding one month to the first of endTime's month and stepping back one day gives
            // that month's last day, whatever its length.
            var enumerationEnd = monthTemp.AddMonths(1).AddDays(-1);

            foreach (var dateTime in TimeEnumerable.IntervalEndRange(enumerationStart, enumerationEnd, calendarResolution, DayOfWeek.Sunday))
            {
                // Holidays, whole-day vacations and whole-day sick leaves drop the day before its
                // hours are looked up, so such days never count as working days.
                if (legalHolidayDates?.Contains(dateTime) == true)
                {
                    continue;
                }

                if (wholeDayVacations?.Contains(dateTime) == true)
                {
                    continue;
                }

                if (wholeDaySickLeaves?.Contains(dateTime) == true)
                {
                    continue;
                }

                // Having the standard time of work for the interval
                decimal hoursOfWork = GetHoursOfWork(weeklyHoursOfWork, dateTime);

                // Reducing it by parted vacations
                if (partDayVacations?.ContainsKey(dateTime) == true)
                {
                    // Part-day vacation hours are subtracted from the weekday hours; for example,
                    // an 8-hour day with a 3-hour vacation leaves 5.
                    hoursOfWork -= partDayVacations[dateTime].Sum(v => (decimal) v.GetMember("DurationInHours"));
                }

                // Reducing it by parted sick leaves
                if (partDaySickLeaves?.ContainsKey(dateTime) == true)
                {
                    // The sick-leave span in ticks is divided by ticks per hour as a decimal; for
                    // example, a leave from 09:00 to 10:30 subtracts 1.5 hours.
                    hoursOfWork -= partDaySickLeaves[dateTime]
                        .Sum(v => (decimal)((((DateTime?)v.GetMember("EndTime")).Value - ((DateTime?)v.GetMember("BeginTime")).Value).Ticks) / TimeSpan.TicksPerHour);
                }

                // Only days with hours left above zero become working days, so a day emptied by
                // part-day absences or with no weekday hours is excluded, and a negative remainder
                // is never added.
                if (hoursOfWork > 0m)
                {
                    workingDaysHashSet.Add(dateTime);

                    // Working days outside beginTime..endTime still enter the set for the monthly
                    // counts, but only days inside the range add to Hours.
                    if (dateTime >= beginTime && dateTime <= endTime)
                    {
                        result.Hours += hoursOfWork;
                    }
                }
            }

            if (includeLumpSumOvertime)
            {
                // Counts working days per year and month across the whole enumerated months; each
                // day of the set was added in its own month, so every lookup below finds a count
                // of at least one.
                var workingDaysMonthCurrency = workingDaysHashSet.GroupBy(d => new Tuple<int, int>(d.Year, d.Month)).ToDictionary(g => g.Key, g => g.Count());
                // For each working day this picks the first weekly record valid on it, with both
                // bounds inclusive, which is the same choice GetHoursOfWork makes.
                var days = workingDaysHashSet.ToDictionary(d => d, d => weeklyHoursOfWork.FirstOrDefault(w => (DateTime) w.GetMember("ValidFrom") <= d && (DateTime) w.GetMember("ValidUntil") >= d));

                foreach (var dateTime in workingDaysHashSet)
                {
                    if (dateTime >= beginTime && dateTime <= endTime)
                    {
                        if (days[dateTime] != null)
                        {
                            var tuple = new Tuple<int, int>(dateTime.Year, dateTime.Month);
                            var overtime = days[dateTime].GetMember("LumpSumOvertimePerMonth");
                            if (overtime != null)
                            {
                                // The monthly lump sum is spread evenly over that month's working
                                // days. For example, 10 hours with 20 working days gives 0.5 per
                                // day, so a range containing 4 of those days adds 2 hours of
                                // Overtime.
                                var overtimePerDay = (decimal) overtime / workingDaysMonthCurrency[tuple];
                                result.Overtime += overtimePerDay;
                            }
                        }
                    }
                }
            }

            // WorkingDays counts working days in all enumerated whole months, not just those
            // between beginTime and endTime.
            result.WorkingDays = workingDaysHashSet.Count;

            return result;
        }

        /// <summary>
        /// Returns results keyed by user uuid, only for users with at least one weekly record
        /// overlapping the range; a null userDetailUuid loads every user. The dates are handed on
        /// unchanged, so they must be date-only or the single-user calculation throws.
        /// </summary>
        public static Dictionary<Guid, PlannedHours> GetPlannedHoursOfWork(DataContext dc, Guid? userDetailUuid, DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime)
        {
            if (beginTime > endTime)
            {
                return new Dictionary<Guid, PlannedHours>();
            }

            // One parameter set serves all four queries; "@UserDetailUuid = Null" makes a null
            // uuid match every user.
            var queryParameter = new[] { new QueryParameter("@BeginTime", beginTime), new QueryParameter("@EndTime", endTime), new QueryParameter("@UserDetailUuid", userDetailUuid) };
            // Weekly records overlapping the range, with the user and calendar included. Rows are
            // filtered by the user-detail permission and grouped by the related user id.
            var weeklyHoursOfWorkGroups = dc.Select("From W In WeeklyHoursOfWork.Include('UserDetail.LegalHolidayCalendar') Where (@UserDetailUuid = Null Or @UserDetailUuid = W.UserDetail) And W.ValidUntil >= @BeginTime And W.ValidFrom <= @EndTime Select W", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(w => w.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());
            // Holidays are grouped by calendar id; holidays without a calendar go under
            // Guid.Empty, which the per-user method uses for users without a calendar.
            var legalHolidays = dc.Select("From L In LegalHoliday Where L.LegalHolidayDate >= @BeginTime And L.LegalHolidayDate <= @EndTime Select L", queryParameter).GroupBy(w => w.RelationIdentifiers["LegalHolidayCalendar"]).ToDictionary(g => g.Key.HasValue ? g.Key.Value : Guid.Empty, g => g.ToArray());
            // Vacations whose end reaches beginTime and whose start date is not after endTime.
            // :Date lets a vacation starting later in the day of endTime still match, although
            // endTime is midnight.
            var vacations = dc.Select("From V In Vacation.Include('UserDetail') Where (@UserDetailUuid = Null Or @UserDetailUuid = V.UserDetail) And V.EndTime >= @BeginTime And :Date(V.BeginTime) <= @EndTime Select V", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(v => v.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());
            var sickLeaves = dc.Select("From S In SickLeave.Include('UserDetail') Where (@UserDetailUuid = Null Or @UserDetailUuid = S.UserDetail) And S.EndTime >= @BeginTime And :Date(S.BeginTime) <= @EndTime Select S", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(w => w.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());

            // Each user's computation reuses the shared holiday, vacation and sick-leave groups.
            return weeklyHoursOfWorkGroups.ToDictionary(w => w.Key, w => GetPlannedHoursOfWork(beginTime, endTime, includeLumpSumOvertime, w.Key, w.Value, legalHolidays, vacations, sickLeaves));
        }

        /// <summary>
        /// Retrieves the planned hours for every single month between the two specified date values. This operation is
        /// computed for all users at once.
        /// </summary>
        /// <param name="dc">The data context.</param>
        /// <param name="userDetailUuid">If this value is null, planned hours for all users are computed. Otherwise the UUID of a specific user.</param>
        public static Dictionary<Guid, Dictionary<DateTime, PlannedHours>> GetPlannedHoursOfWorkPerMonth(DataContext dc, Guid? userDetailUuid, DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime)
        {
            // An inverted range yields an empty dictionary, so no user gets entries.
            if (beginTime > endTime)
            {
                return new Dictionary<Guid, Dictionary<DateTime, PlannedHours>>();
            }

            var queryParameter = new[] { new QueryParameter("@BeginTime", beginTime), new QueryParameter("@EndTime", endTime), new QueryParameter("@UserDetailUuid", userDetailUuid) };
            // Unlike the method above, this groups by the included UserDetail entity itself, and
            // its ObjectUuid becomes the result key.
            var weeklyHoursOfWorkGroups = dc.Select("From W In WeeklyHoursOfWork.Include('UserDetail.LegalHolidayCalendar') Where (@UserDetailUuid = Null Or @UserDetailUuid = W.UserDetail) And W.ValidUntil >= @BeginTime And W.ValidFrom <= @EndTime Select W", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(w => (EntityObject)w.GetMember("UserDetail")).ToDictionary(g => g.Key, g => g.ToArray());
            var legalHolidays = dc.Select("From L In LegalHoliday Where L.LegalHolidayDate >= @BeginTime And L.LegalHolidayDate <= @EndTime Select L", queryParameter).GroupBy(w => w.RelationIdentifiers["LegalHolidayCalendar"]).ToDictionary(g => g.Key.HasValue ? g.Key.Value : Guid.Empty, g => g.ToArray());
            var vacations = dc.Select("From V In Vacation.Include('UserDetail') Where (@UserDetailUuid = Null Or @UserDetailUuid = V.UserDetail) And V.EndTime >= @BeginTime And :Date(V.BeginTime) <= @EndTime Select V", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(v => v.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());
            var sickLeaves = dc.Select("From S In SickLeave.Include('UserDetail') Where (@UserDetailUuid = Null Or @UserDetailUuid = S.UserDetail) And S.EndTime >= @BeginTime And :Date(S.BeginTime) <= @EndTime Select S", queryParameter).RemoveRelationsWithoutPermission("APP_UserDetail").GroupBy(w => w.RelationIdentifiers["UserDetail"].Value).ToDictionary(g => g.Key, g => g.ToArray());

            return weeklyHoursOfWorkGroups.ToDictionary(
                w => w.Key.ObjectUuid,
                w =>
                {
                    // The range is split into month intervals with InclusiveOverlap, and each
                    // interval is computed separately and keyed by its EndTime. Each call still
                    // walks that interval's whole months for the overtime day counts.
                    return TimeEnumerable.IntervalDurationRange(beginTime, endTime, TimeIntervalType.Month, IntervalHandling.InclusiveOverlap, DayOfWeek.Sunday).ToDictionary(d => d.EndTime, d => GetPlannedHoursOfWork(d.BeginTime, d.EndTime, includeLumpSumOvertime, w.Key.ObjectUuid, w.Value, legalHolidays, vacations, sickLeaves));
                });
        }

        /// <summary>
        /// Wraps a single optional uuid into a one-element array, or null for all users, and
        /// delegates to the internal overload.
        /// </summary>
        public static Dictionary<Guid, Dictionary<DateTime, PlannedHours>> GetPlannedHoursOfWorkPerMonth(DataContext dc, Dictionary<Guid, DateTime> overtimeCorrectionDates, Guid? userDetailUuid, DateTime maxDate, bool includeLumpSumOvertime)
        {
            var uuids = userDetailUuid.HasValue ? new[] { userDetailUuid.Value } : null;
            return GetPlannedHoursOfWorkPerMonth(dc, overtimeCorrectionDates, uuids, maxDate, includeLumpSumOvertime);
        }

        /// <summary>
        /// Looks up the first weekly record whose ValidFrom..ValidUntil window contains the day
        /// (both ends inclusive) and returns that weekday's hours. For example, a Wednesday with
        /// HoursWednesday 7.5 gives 7.5. A null weekday column gives 0.
        /// </summary>
        public static decimal GetHoursOfWork(IEnumerable<EntityObject> weeklyHoursOfWork, DateTime day)
        {
            var userWeeklyHoursOfWork = weeklyHoursOfWork.FirstOrDefault(w => (DateTime)w.GetMember("ValidFrom") <= day && (DateTime)w.GetMember("ValidUntil") >= day);

            if (userWeeklyHoursOfWork != null)
            {
                switch (day.DayOfWeek)
                {
                    case DayOfWeek.Monday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursMonday") ?? 0m;
                    case DayOfWeek.Tuesday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursTuesday") ?? 0m;
                    case DayOfWeek.Wednesday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursWednesday") ?? 0m;
                    case DayOfWeek.Thursday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursThursday") ?? 0m;
                    case DayOfWeek.Friday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursFriday") ?? 0m;
                    case DayOfWeek.Saturday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursSaturday") ?? 0m;
                    case DayOfWeek.Sunday:
                        return (decimal?)userWeeklyHoursOfWork.GetMember("HoursSunday") ?? 0m;
                }
            }

            // Reached when no weekly record covers the day, so uncovered days have no planned
            // hours and are not working days.
            return 0m;
        }

        /// <summary>
        /// Computes monthly planned hours from each user's last overtime correction up to maxDate.
        /// Results are keyed by user uuid and then by month interval end.
        /// </summary>
        internal static Dictionary<Guid, Dictionary<DateTime, PlannedHours>> GetPlannedHoursOfWorkPerMonth(DataContext dc, Dictionary<Guid, DateTime> overtimeCorrectionDates, Guid[] userDetailUuids, DateTime maxDate, bool includeLumpSumOvertime)
        {
            List<QueryParameter> queryParameter = new List<QueryParameter>();

            // By default the lower bound is computed per row inside the query by the
            // LastOvertimeCorrectionDate function, so each user gets their own starting point.
            string lastOvertimeCorrectionFunction = $":{nameof(LastOvertimeCorrectionDate)}(X.UserDetail.UserDetailUuid, @EndTime)";
            string legalHolidayCondition = string.Empty;
            string userCondition = string.Empty;


            // With exactly one uuid, the correction date is resolved once in code, passed as a
            // parameter and used in place of the per-row function. The user condition is also
            // added to the queries.
            if (userDetailUuids?.Length == 1)
            {
                var uuid = userDetailUuids.Single();
                queryParameter.Add(new QueryParameter("@UserDetailUuid", uuid));

                var lastOvertimeCorrectionDate = LastOvertimeCorrectionDate.GetLastOvertimeCorrectionDates(dc, uuid, maxDate, eo => (DateTime)eo.GetMember("EffectiveDate"));
                
                if (lastOvertimeCorrectionDate.ContainsKey(uuid))
                {
                    queryParameter.Add(new QueryParameter("@LastOvertimeCorrectionDate", lastOvertimeCorrectionDate[uuid]));
                }
                else
                {
                    // A user without an overtime correction falls back to Constants.Epoch as the
                    // lower bound.
                    queryParameter.Add(new QueryParameter("@LastOvertimeCorrectionDate", Constants.Epoch));
                }

                lastOvertimeCorrectionFunction = "@LastOvertimeCorrectionDate";
                // Only the single-user case restricts holidays by the correction date; otherwise
                // every holiday up to maxDate is loaded.
                legalHolidayCondition = " And L.LegalHolidayDate >= @LastOvertimeCorrectionDate ";
                userCondition = "@UserDetailUuid = X.UserDetail And ";

            }

            // The queries are assembled from fixed fragments only; the uuid and dates travel as
            // query parameters.
            string weeklyHoursOfWorkQuery = $"From X In WeeklyHoursOfWork.Include('UserDetail.LegalHolidayCalendar') Where {userCondition} X.ValidUntil >= {lastOvertimeCorrectionFunction} And X.ValidFrom <= @EndTime Select X";
            string legalHolidayQuery = $"From L In LegalHoliday Where L.LegalHolidayDate <= @EndTime {legalHolidayCondition} Select L";
            string vacationQuery = $"From X In Vacation Where {userCondition} X.EndTime >= {lastOvertimeCorrectionFunction} And :Date(X.BeginTime) <= @EndTime Select X";
            string sickLeaveQuery = $"From X In SickLeave Where {userCondition} X.EndTime >= {lastOvertimeCorrectionFunction} And :Date(X.BeginTime) <= @EndTime Select X";

            // @EndTime is added last so that every query, in both the single and multi-user case,
            // shares one parameter list.
            queryParameter.Add(new QueryParameter("@EndTime", maxDate));

            // With two or more uuids, the queries load all users and the Where clause keeps only
            // the requested ones in memory; with none or one, the query itself has already
            // restricted the rows.
            var weeklyHoursOfWorkGroups = 
                dc.Select(weeklyHoursOfWorkQuery, queryParameter)
                .RemoveRelationsWithoutPermission("APP_UserDetail")
                .Where(w => userDetailUuids == null || userDetailUuids.Length < 2 || userDetailUuids.Contains(w.RelationIdentifiers["UserDetail"].Value))
                .GroupBy(w => (EntityObject)w.GetMember("UserDetail"))
                .ToDictionary(g => g.Key, g => g.ToArray());

            var legalHolidays =
                dc.Select(legalHolidayQuery, queryParameter)
                .GroupBy(w => w.RelationIdentifiers["LegalHolidayCalendar"])
                .ToDictionary(g => g.Key.HasValue ? g.Key.Value : Guid.Empty, g => g.ToArray());

            var vacations = 
                dc.Select(vacationQuery, queryParameter)
                .RemoveRelationsWithoutPermission("APP_UserDetail")
                .GroupBy(v => v.RelationIdentifiers["UserDetail"].Value)
                .ToDictionary(g => g.Key, g => g.ToArray());

            var sickLeaves = 
                dc.Select(sickLeaveQuery, queryParameter)
                .RemoveRelationsWithoutPermission("APP_UserDetail")
                .GroupBy(w => w.RelationIdentifiers["UserDetail"].Value)
                .ToDictionary(g => g.Key, g => g.ToArray());

            return weeklyHoursOfWorkGroups.ToDictionary(
                w => w.Key.ObjectUuid,
                w =>
                {
                    // The start is the earliest ValidFrom among the user's loaded records. These
                    // only had to end on or after the correction date, so this can lie before it.
                    var queryResultMinValidFrom = w.Value.Min(whow => (DateTime)whow.GetMember("ValidFrom"));

                    // A later entry in overtimeCorrectionDates replaces the start. For example,
                    // with records from the 1st of January and a correction date on the 15th of
                    // March, months begin in March. overtimeCorrectionDates must not be null.
                    if (overtimeCorrectionDates.ContainsKey(w.Key.ObjectUuid) && overtimeCorrectionDates[w.Key.ObjectUuid] > queryResultMinValidFrom)
                    {
                        queryResultMinValidFrom = overtimeCorrectionDates[w.Key.ObjectUuid];
                    }

                    // Each month interval from the start up to maxDate is computed separately and
                    // keyed by its EndTime.
                    return TimeEnumerable.IntervalDurationRange(queryResultMinValidFrom, maxDate, TimeIntervalType.Month, IntervalHandling.InclusiveOverlap, DayOfWeek.Sunday).ToDictionary(d => d.EndTime, d => GetPlannedHoursOfWork(d.BeginTime, d.EndTime, includeLumpSumOvertime, w.Key.ObjectUuid, w.Value, legalHolidays, vacations, sickLeaves));
                });
        }

        /// <summary>
        /// Retrieves the planned hours from the start to the end date.
        /// </summary>
        private static PlannedHours GetPlannedHoursOfWork(DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime, Guid userUuid, EntityObject[] weeklyHoursOfWork, Dictionary<Guid, EntityObject[]> legalHolidays, Dictionary<Guid, EntityObject[]> vacations, Dictionary<Guid, EntityObject[]> sickLeaves)
        {
            // Picks one user's slices out of the grouped query results and runs the single-user
            // calculation on them; users without vacations or sick leaves pass null for those.
            EntityObject[] userVacations = null;
            EntityObject[] userSickleaves = null;
            EntityObject[] legalHoliday = null;

            vacations.TryGetValue(userUuid, out userVacations);
            sickLeaves.TryGetValue(userUuid, out userSickleaves);

            // The user comes from the first weekly record. This relies on every group holding at
            // least one record, which GroupBy guarantees.
            var userDetail = (EntityObject)weeklyHoursOfWork.First().GetMember("UserDetail");
            var calendar = userDetail.GetMember("LegalHolidayCalendar") as EntityObject;
            // Users without a legal holiday calendar get the holidays stored without a calendar,
            // which were grouped under Guid.Empty.
            if (calendar == null)
            {
                legalHolidays.TryGetValue(Guid.Empty, out legalHoliday);
            }
            else
            {
                legalHolidays.TryGetValue(calendar.ObjectUuid, out legalHoliday);
            }

            return GetPlannedHoursOfWorkSingleUser(userDetail, legalHoliday, userVacations, userSickleaves, weeklyHoursOfWork, beginTime, endTime, includeLumpSumOvertime);
        }

        /// <summary>
        /// Hours holds planned hours within the requested range and Overtime the lump-sum share for
        /// working days in that range. WorkingDays counts working days over the whole months the
        /// range touches.
        /// </summary>
        public class PlannedHours
        {
            public decimal Hours { get; set; }
            public decimal Overtime { get; set; }

            public int WorkingDays { get; set; }
        }

        /// <summary>
        /// Evaluates the function once while the statement is built and replaces it with an
        /// expression that maps each user uuid to a constant decimal.
        /// </summary>
        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            var statement = function.FindAncestor<AstStatement>();
            var sourceContexts = statement.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);
            var userGuidExpression = function.Children[1] as DaldaViaCommonTree;

            // The dates and the flag must be constants, since they feed the query-time
            // computation; GetConstantValue is used for them, unlike the optional lookup for the
            // user uuid.
            var beginTime = AbstractFunction.GetConstantValue<DateTime>(function.Children[2], sourceContexts);
            var endTime = AbstractFunction.GetConstantValue<DateTime>(function.Children[3], sourceContexts);
            var includeLumpSumOvertime = AbstractFunction.GetConstantValue<bool>(function.Children[4], sourceContexts);

            Guid? userDetailUuid;
            // When the user expression yields no constant, userDetailUuid stays null and planned
            // hours are computed for all users, leaving the case-when to choose per row.
            AbstractFunction.TryGetConstantValue(userGuidExpression, sourceContexts, out userDetailUuid);

            // With the flag set, each user's value is Hours plus Overtime; otherwise it is Hours
            // alone.
            var resolvedValues = GetPlannedHoursOfWork(Context, userDetailUuid, beginTime, endTime, includeLumpSumOvertime).ToDictionary(h => h.Key, h => includeLumpSumOvertime ? h.Value.Hours + h.Value.Overtime : h.Value.Hours);

            if (resolvedValues.Count == 0)
            {
                // A Guid.Empty entry worth 0 keeps the dictionary handed to the generator from
                // being empty when no user has weekly records.
                resolvedValues.Add(Guid.Empty, 0.0m);
            }

            // Users missing from the dictionary fall to the default of 0.0.
            return CaseWhenGenerator<decimal>.CreateFromDictionary(statement, sourceContexts, userGuidExpression, resolvedValues, 0.0m);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Five children are the function node plus its four arguments at indices 1 to 4; any
            // other count throws.
            if (function.Children.Count != 5)
            {
                throw new ArgumentException($"{nameof(PlannedHoursOfWork)} requires 4 arguments. (Guid userGuidExpression, DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime)");
            }

            // Guid userGuidExpression
            CheckArgumentType(function.Children[1], "userGuidExpression", 1, typeof(Guid?));
            // DateTime beginTime
            CheckArgumentType(function.Children[2], "beginTime", 2, typeof(DateTime?));
            // DateTime endTime
            CheckArgumentType(function.Children[3], "endTime", 3, typeof(DateTime?));
            // bool includeLumpSumOvertime
            CheckArgumentType(function.Children[4], "includeLumpSumOvertime", 4, typeof(bool?));

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            // The result is a nullable decimal, matching the decimal values and 0.0 default of the
            // generated case-when.
            return typeof(decimal?);
        }
    }
}
