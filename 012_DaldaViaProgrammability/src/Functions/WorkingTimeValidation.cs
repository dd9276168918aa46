using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Defines the method for validation of user working time.
    /// </summary>
    public class WorkingTimeValidation
    {
        /// <summary>
        /// Determines the validator used for validation in Austria.
        /// </summary>
        /// <returns>A validator suitable for use in Austria.</returns>
        public static WorkingTimeValidation GetDefaultValidatorAustria()
        {
            int maxHoursPerDay = 10;
            int maxHoursPerWeek = 50;

            return new WorkingTimeValidation
            {
                BreakRequirements = GetDefaultBreakRequirementsAustria(),
                MaxHoursPerDay = maxHoursPerDay,
                MaxHoursPerWeek = maxHoursPerWeek
            };
        }

        public static WorkingTimeValidation GetDefaultValidatorGermany()
        {
            int maxHoursPerDay = 10;
            int maxHoursPerWeek = 48;

            return new WorkingTimeValidation
            {
                BreakRequirements = GetDefaultBreakRequirementsGermany(),
                MaxHoursPerDay = maxHoursPerDay,
                MaxHoursPerWeek = maxHoursPerWeek
            };
        }

        /// <summary>
        /// Represents break and work durations.
        /// </summary>
        public class BreakInformation
        {
            /// <summary>
            /// Work durations.
            /// </summary>
            public MultiDuration Work { get; set; }

            /// <summary>
            /// Break durations. 
            /// </summary>
            /// <remarks>
            /// In addition to explicit break durations during the working time, this 
            /// property also contains implicit break durations between the work durations recorded.
            /// </remarks>
            public MultiDuration Breaks { get; set; }
        }
        /// <summary>
        /// Analyzes the break and working time of a user on a single day.
        /// </summary>
        /// <param name="timesheets">Timesheets of the user on a single day.</param>
        /// <returns>An instance of the <see cref="BreakInformation"/> class containing the results of the analysis.</returns>
        public static BreakInformation GetBreakInformationSingleDay(IEnumerable<EntityObject> timesheets, bool includeZeroWeight = false, bool subtractBreaks = true)
        {
            // All timesheets must share one DateActual; an empty input forms no group and passes,
            // yielding empty work and break sets.
            if (timesheets.GroupBy(t => (DateTime)t.GetMember("DateActual")).Count() > 1)
            {
                throw new ArgumentException("Input data contains timesheets for multiple days.", nameof(timesheets));
            }

            // A timesheet counts as work when it has no weight, when zero weights are included, or
            // when its weight is non-zero; explicit break timesheets are always left out here.
            MultiDuration workTime = new MultiDuration(
                (from t in timesheets
                where
                (t.GetMember("APP_WorkingTimeWeight") as EntityObject) == null ||
                includeZeroWeight || (decimal)(t.GetMember("APP_WorkingTimeWeight") as EntityObject).GetMember("APP_Weight") != 0
                where ((t.GetMember("APP_WorkingTimeWeight") as EntityObject)?.GetMember("APP_IsBreak") as bool?) != true // only filter out explicit break timesheets
                select t).OfType<IDuration>());


            // Flatten is called so that overlapping work entries are merged before the breaks are
            // subtracted and the gaps between them are measured.
            workTime.Flatten();

            if (subtractBreaks)
            {
                IEnumerable<EntityObject> breakTimesheets =
                    from t in timesheets
                    where ((t.GetMember("APP_WorkingTimeWeight") as EntityObject)?.GetMember("APP_IsBreak") as bool?) == true
                    select t;

                // Explicit breaks are cut out of the merged work time, so a break recorded inside
                // a work entry splits it into two durations and becomes a gap.
                workTime = workTime.Subtract(new MultiDuration(breakTimesheets.OfType<IDuration>()));
                // The subtraction can leave adjacent pieces, so the result is flattened again
                // before the gaps are derived.
                workTime.Flatten();
            }

            BreakInformation breakInformation = new BreakInformation();

            // calculate the actual breaks
            IDuration[] durationsSorted = workTime.Durations.OrderBy(d => d.BeginTime).ToArray();
            List<IDuration> durations = new List<IDuration>();
            // Each gap between consecutive sorted work durations counts as an implicit break; n
            // work durations give n-1 breaks, and none for zero or one duration.
            for (int i = 0; i < durationsSorted.Length - 1; i++)
            {
                durations.Add(new Duration(durationsSorted[i].EndTime, durationsSorted[i + 1].BeginTime));
            }

            breakInformation.Work = workTime;
            breakInformation.Breaks = new MultiDuration(durations);
            return breakInformation;
        }

        /// <summary>
        /// Defines the validation of breaks during working time.
        /// </summary>
        public class BreakRequirement
        {
            /// <summary>
            /// Defines the working time during which the break requirement must be respected, i.e. if the break requirement defines 2 hours
            /// of break beginning within 6 hours of work, <see cref="AboveWorkHours"/> must be set to 6.
            /// </summary>
            public decimal AboveWorkHours { get; set; }

            /// <summary>
            /// Defines the required duration of a continuous break during <see cref="AboveWorkHours"/> hours of work.
            /// </summary>
            public decimal RequiredBreakHours { get; set; }

            /// <summary>
            /// Defines whether the break has to start within the duration of work selected. In that case the break
            /// requirement ensures that a break of at least <see cref="RequiredBreakHours" /> starts or is ongoing at the end of <see cref="AboveWorkHours"/>.
            /// If the break has not started by the end of the working time selected,
            /// the work time selection is extended by <see cref="RequiredBreakHours"/> until a break of that length has happened.
            /// </summary>
            public bool BreakBeginWithinWorkHours { get; set; }

            /// <summary>
            /// Defines how the required break can be split up.
            /// </summary>
            /// <remarks>
            /// The elements of the outer collection represent alternatives of allowed splits (possible splitting points):
            /// Compliance with any one of those alternatives meets the break requirement.
            /// For example, if the break requirement is 2 hours of break in 8 hours of work, the following values
            /// for <see cref="AllowedBreakSplitHours" /> represent the alternative of either a break of 1.5 hours and one of 30 minutes
            /// or a break of 30 minutes, one of 15 minutes and one of 1 hour 15 minutes:
            /// <c>
            /// new</c>
            /// <c> 
            /// decimal[][]
            /// {
            /// </c>
            /// <c>
            ///     new decimal[]{1.5, 0.5},
            /// </c>
            /// <c>
            ///     new decimal[]{0.5, 0.25, 1.25 }
            /// </c>
            /// <c>
            /// }.</c>
            /// </remarks>
            public IEnumerable<IEnumerable<decimal>> AllowedBreakSplitHours { get; set; }
        }

        /// <summary>
        /// Checks whether the break information <paramref name="breakInformation"/> pass the 
        /// break requirements in<paramref name="breakRequirements"/>.
        /// </summary>
        /// <param name="breakInformation">An instance of <see cref="BreakInformation"/> containing the work and break information to check.</param>
        /// <param name="breakRequirements">The break requirements that the <paramref name="breakInformation"/> needs to conform to.</param>
        /// <returns>True if working time and break times conform to break requirements, false otherwise.</returns>
        public static bool ValidateBreakDurations(BreakInformation breakInformation, IEnumerable<BreakRequirement> breakRequirements)
        {
            foreach (BreakRequirement requirement in breakRequirements)
            {
                // A requirement applies only when total work strictly exceeds AboveWorkHours;
                // exactly 6.0 hours against a 6-hour rule is skipped.
                if ((decimal)(breakInformation.Work.TotalTime.Ticks) / TimeSpan.TicksPerHour <= requirement.AboveWorkHours)
                {
                    continue;
                }

                DateTime breakTimeUntil = breakInformation.Work.LatestEnd;
                if (requirement.BreakBeginWithinWorkHours)
                {
                    // The break window ends AboveWorkHours + RequiredBreakHours after the first
                    // begin, e.g. 08:00 + 6 + 0.5 gives 14:30, so a break must start by 14:00 to
                    // fit fully.
                    breakTimeUntil = breakInformation.Work.EarliestBegin.AddHours((double)(requirement.AboveWorkHours + requirement.RequiredBreakHours));
                }

                // Only the parts of breaks inside the window count; a break that runs past the
                // window end is cut at that end.
                MultiDuration breaks = breakInformation.Breaks.And(new MultiDuration(breakInformation.Work.EarliestBegin, breakTimeUntil));

                // If the clipped breaks add up to less than the required total, no split can meet
                // it, so the day fails without looking at the splits.
                if ((decimal)(breaks.TotalTime.Ticks) / TimeSpan.TicksPerHour < requirement.RequiredBreakHours)
                {
                    return false;
                }

                // A single continuous break of the full length satisfies the requirement; splits
                // are only checked when there is none.
                if (!breaks.Durations.Any(d => d.DurationInHours >= requirement.RequiredBreakHours))
                {
                    if (requirement.AllowedBreakSplitHours != null)
                    {
                        bool requirementMet = false;

                        // take each split alternative and check whether it fits into the durations
                        foreach (IEnumerable<decimal> splitAlt in requirement.AllowedBreakSplitHours)
                        {
                            // clone the durations
                            List<decimal?> availableDurations = new List<decimal?>(breaks.Durations.Select(d => d.DurationInHours).OrderBy(d => d));

                            bool matchesAlt = true;
                            foreach (decimal required in splitAlt)
                            {

                                // try to find a fitting duration for each of the required interval chunks
                                decimal? found = availableDurations.FirstOrDefault(d => d.Value >= required);
                                if (found == null)
                                {
                                    // not found, fail
                                    matchesAlt = false;
                                    break;
                                }
                                else
                                {
                                    // subtract the found duration from the available ones
                                    availableDurations.Remove(found);
                                }
                            }

                            // Any matching alternative is enough; the loop still checks the
                            // remaining ones, which does not change the result.
                            if (matchesAlt)
                            {
                                // matching alternative found
                                requirementMet = true;
                            }
                        }

                        if (requirementMet)
                        {
                            continue;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Without allowed splits, only one continuous break of the full length
                        // passes.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Defines the default break requirements for Austria.
        /// </summary>
        /// <returns>An enumeration of break requirements describing the Austrian minimum requirements.</returns>
        public static IEnumerable<BreakRequirement> GetDefaultBreakRequirementsAustria(bool includeSplits = true)
        {
            BreakRequirement[] requirements = new BreakRequirement[1];

            requirements[0] = new BreakRequirement
            {
                AboveWorkHours = 6,
                RequiredBreakHours = 0.5m,
                BreakBeginWithinWorkHours = true,
                AllowedBreakSplitHours = includeSplits ? new decimal[][] { new decimal[] { 0.25m, 0.25m },
                    new decimal[] { 1m / 6, 1m / 6, 1m / 6 } }: null
            };

            return requirements;
        }

        public static IEnumerable<BreakRequirement> GetDefaultBreakRequirementsGermany(bool includeSplits = true)
        {
            BreakRequirement[] requirements = new BreakRequirement[2];

            requirements[0] = new BreakRequirement
            {
                AboveWorkHours = 6,
                RequiredBreakHours = 0.5m,
                BreakBeginWithinWorkHours = true,
                AllowedBreakSplitHours = includeSplits ? new decimal[][] { new decimal[] { 0.25m, 0.25m } } : null
            };

            // Both German rules are checked on their own, so a day over 9 hours must also pass the
            // 6-hour rule.
            requirements[1] = new BreakRequirement
            {
                AboveWorkHours = 9,
                RequiredBreakHours = 0.75m,
                BreakBeginWithinWorkHours = true,
                AllowedBreakSplitHours = includeSplits ? new decimal[][] { 
                    new decimal[] { 0.25m, 0.25m, 0.25m },
                    new decimal[] { 0.5m, 0.25m }, } : null
            };

            return requirements;
        }
        /// <summary>
        /// Includes zero weight timesheets when calculating work time.
        /// </summary>
        public bool IncludeZeroWeight { get; set; }

        /// <summary>
        /// Indicates whether the timesheet weight is considered when calculating work time.
        /// </summary>
        public bool ConsiderWorkingTimeWeights { get; set; }

        /// <summary>
        /// Indicates whether breaks are subtracted from the work time
        /// in calculating the break information.
        /// </summary>
        public bool SubtractBreaks { get; set; } = true;

        /// <summary>
        /// Indicates the log level when validating working time.
        /// </summary>
        public LogLevel LogLevel { get; set; } = LogLevel.Verbose;

        /// <summary>
        /// The maximum number of hours allowed for a single week.
        /// </summary>
        public decimal? MaxHoursPerWeek { get; set; }

        /// <summary>
        /// The maximum number of hours alowed for a single day.
        /// </summary>
        public decimal? MaxHoursPerDay { get; set; }

        /// <summary>
        /// Defines the break requirements to check on each day.
        /// </summary>
        public IEnumerable<BreakRequirement> BreakRequirements { get; set; }

        /// <summary>
        /// A function that returns a boolean indicating whether the given timesheet should be included
        /// in calculating the daily work time.
        /// </summary>
        public Func<EntityObject, bool> DayTimesheetFilter { get; set; }

        /// <summary>
        /// A function that returns a boolean indicating whether the given timesheet should be included
        /// in calculating the weekly work time.
        /// </summary>
        public Func<EntityObject, bool> WeekTimesheetFilter { get; set; }

        /// <summary>
        /// A function that returns a boolean indicating whether the given timesheet should be included
        /// in monthly work time calculations.
        /// </summary>
        public Func<EntityObject, bool> MonthTimesheetFilter { get; set; }

        /// <summary>
        /// An action called when starting to validate the timesheets of a single user. The timesheets passed
        /// to the action are the complete timesheets relevant for the break and working time checks.
        /// </summary>
        public Action<EntityObject, IEnumerable<EntityObject>> OnUser { get; set; }

        /// <summary>
        /// An action called when starting to validate the timesheets of a single user and a single day. 
        /// The timesheets passed to the action are the complete timesheets relevant for the break and working time checks
        /// of the day.
        /// </summary>
        public Action<EntityObject, DateTime, IEnumerable<EntityObject>> OnDay { get; set; }

        /// <summary>
        /// An action called when starting to validate the timesheets of a single user and the week of a given date. 
        /// The timesheets passed to the action are the complete timesheets relevant for the break and working time checks
        /// of the whole week identified by the date.
        /// </summary>
        public Action<EntityObject, DateTime, IEnumerable<EntityObject>> OnWeek { get; set; }

        /// <summary>
        /// An action called when starting to validate the timesheets of a single user and the month of a given date. 
        /// The timesheets passed to the action are the complete timesheets relevant for the break and working time checks
        /// of the whole month identified by the date.
        /// </summary>
        public Action<EntityObject, DateTime, IEnumerable<EntityObject>> OnMonth { get; set; }

        /// <summary>
        /// An action called when a violation of the break requirements occurs.
        /// </summary>
        public Action<EntityObject, DateTime> OnBreakViolation { get; set; }

        /// <summary>
        /// An action called when a violation of the daily work time occurs.
        /// </summary>
        public Action<EntityObject, DateTime, decimal> OnHoursPerDayViolation { get; set; }

        /// <summary>
        /// An action called when a violation of the weekly work time occurs.
        /// </summary>
        public Action<EntityObject, DateTime, decimal> OnHoursPerWeekViolation { get; set; }

        /// <summary>
        /// Gets the extended begin date of an interval containing a month or a week.
        /// </summary>
        /// <param name="beginDate"></param>
        /// <returns></returns>
        public static DateTime GetExtendedBeginDate(DateTime beginDate)
        {
            // This returns the earlier of the month start and the week start, so the range covers
            // both the whole month and the whole week of beginDate.
            DateTime firstDayOfWeekBegin = beginDate.FirstDayOfMonth();
            DateTime firstDayOfWeekEnd = beginDate.FirstDayOfWeek();
            if (firstDayOfWeekBegin < firstDayOfWeekEnd)
            {
                return firstDayOfWeekBegin;
            }
            else
            {
                return firstDayOfWeekEnd;
            }
        }

        /// <summary>
        /// Gets the extended end date of an interval containing a month or a week.
        /// </summary>
        public static DateTime GetExtendedEndDate(DateTime endDate)
        {
            DateTime lastDayOfWeekBegin = endDate.LastDayOfMonth();
            DateTime lastDayOfWeekEnd = endDate.LastDayOfWeek();

            // This returns the later of the month end and the week end, so the range covers both
            // the whole month and the whole week of endDate.
            if (lastDayOfWeekBegin > lastDayOfWeekEnd)
            {
                return lastDayOfWeekBegin;
            }
            else
            {
                return lastDayOfWeekEnd;
            }
        }

        /// <summary>
        /// Returns a complete dataset of timesheets to check the validity of the working time.
        /// </summary>
        /// <remarks>
        /// An explicit selection was made that pads the selection to complete weeks and months to ensure that
        /// - all timesheets of days selected is included.
        /// - all timesheets of weeks selected are included.
        /// - all timesheets of months are selected.
        /// </remarks>
        /// <param name="dc">The data context to use to get the timesheets.</param>
        /// <param name="userDetailUuid">The <see cref="DaldaVia.Data.UserDetail.Uuid"/> of the user detail to get the timesheets for or
        /// or <c>null</c> if all users are to be returned.</param>
        /// <param name="fromDate">The beginning of the date range to identify days, weeks and months to return timesheets for.</param>
        /// <param name="toDate">The end of the date range to identify days, weeks and months to return timesheets for.</param>
        /// <returns>An enumeration of <see cref="DaldaVia.Data.Timesheet"/> objects.</returns>
        public static IEnumerable<EntityObject> GetTimesheets(DataContext dc, Guid? userDetailUuid, DateTime fromDate, DateTime toDate)
        {
            // The query range is padded so that the week and month checks in Validate see complete
            // periods, not only the requested days.
            DateTime queryLimitsBegin = GetExtendedBeginDate(fromDate);
            DateTime queryLimitsEnd = GetExtendedEndDate(toDate);
            QueryParameter[] queryParameters = new QueryParameter[]
            {
                    new QueryParameter("@BeginTime", queryLimitsBegin),
                    new QueryParameter("@EndTime",  queryLimitsEnd),
                    new QueryParameter("@UserDetail", userDetailUuid )
            };

            // A null @UserDetail matches every user; both date limits are inclusive.
            return dc.Select(
                @"From T In Timesheet.Include(*) Where (@UserDetail = Null Or T.UserDetail = @UserDetail) And T.DateActual >= @BeginTime And T.DateActual <= @EndTime Select T", queryParameters);

        }

        /// <summary>
        /// Validates the given timesheets.
        /// </summary>
        /// <remarks>
        /// The given timesheets should be in a dataset as returned from <see cref="GetTimesheets(DataContext, Guid?, DateTime, DateTime)"/>.
        /// </remarks>
        /// <param name="timesheets">The timesheets to check.
        /// </param>
        /// <param name="fromDate">The date identifying the beginning of the range of days, weeks and months to be included in the validation.</param>
        /// <param name="toDate">The date identifying the end of the range of days, weeks and months to be included in the validation.</param>
        public void Validate(IEnumerable<EntityObject> timesheets, DateTime fromDate, DateTime toDate)
        {
            // Each user is validated separately; the grouping relies on the APP_UserDetail objects
            // comparing equal for the same user.
            foreach (var userTimesheets in timesheets.GroupBy(t => (EntityObject)t.GetMember("APP_UserDetail")))
            {
                ValidateUser(userTimesheets.Key, userTimesheets.ToList(), fromDate, toDate);
            }
        }

        private void ValidateUser(EntityObject user, List<EntityObject> timesheets, DateTime fromDate, DateTime toDate)
        {
            DateTime weekBegin = fromDate.FirstDayOfWeek();
            DateTime weekEnd = toDate.LastDayOfWeek();

            Logger.Write(LogLevel, "Handling user {0}", user);
            this.OnUser?.Invoke(user, timesheets);

            // Weeks are limited to whole weeks touching the requested range, while days use the
            // exact range and months use every timesheet passed in.
            var periodTimesheets = timesheets.Where(t => (DateTime)t.GetMember("APP_DateActual") >= weekBegin && (DateTime)t.GetMember("APP_DateActual") <= weekEnd).ToList();

            // Days are processed in date order, and only days with at least one timesheet are
            // visited, so days without entries are never reported.
            foreach (var day in timesheets.ToList().Where(t => ((DateTime)t.GetMember("APP_DateActual") >= fromDate && (DateTime)t.GetMember("APP_DateActual") <= toDate)).GroupBy(t => (DateTime)t.GetMember("APP_DateActual")).OrderBy(d => d.Key))
            {
                ValidateDay(user, day.Key, day.ToList());
            }

            // Weeks are grouped by their first day, which is the key passed to OnWeek and used as
            // the start of the hour count.
            foreach (var week in periodTimesheets.GroupBy(t => ((DateTime)t.GetMember("APP_DateActual")).FirstDayOfWeek()).OrderBy(d => d.Key))
            {
                ValidateWeek(user, week.Key, week.ToList());
            }

            // Months take all of the user's timesheets, so the caller should pass complete months
            // as GetTimesheets provides.
            foreach (var month in timesheets.GroupBy(t => ((DateTime)t.GetMember("APP_DateActual")).FirstDayOfMonth()).OrderBy(d => d.Key))
            {
                ValidateMonth(user, month.Key, month.ToList());
            }


        }

        private void ValidateMonth(EntityObject user, DateTime month, List<EntityObject> timesheets)
        {
            Logger.Write(LogLevel, "Handling user {0} month {1}", user, month);

            this.OnMonth?.Invoke(user, month, timesheets);
        }

        private void ValidateWeek(EntityObject user, DateTime week, List<EntityObject> timesheets)
        {
            Logger.Write(LogLevel, "Handling user {0} week {1}", user, week);

            // OnWeek gets the unfiltered timesheets; the filter applies only to the hour count
            // below.
            this.OnWeek?.Invoke(user, week, timesheets);

            
            IEnumerable<EntityObject> weeksTimesheets = timesheets;
            if(WeekTimesheetFilter != null)
            {
                weeksTimesheets = weeksTimesheets.Where(WeekTimesheetFilter).ToList();
            }

            if (this.MaxHoursPerWeek != null)
            {
                // The count covers [week, week + 7 days) for this one user.
                decimal hours = WorkingTime.GetActualHoursOfWorkSingleUser(weeksTimesheets, null, week, week.AddDays(7), this.ConsiderWorkingTimeWeights);
                // Only hours strictly above the limit count as a violation, so exactly 50 hours
                // under the Austrian default passes.
                if (hours > this.MaxHoursPerWeek.Value)
                {
                    this.OnHoursPerWeekViolation?.Invoke(user, week, hours);
                }
            }
        }

        private void ValidateDay(EntityObject user, DateTime day, List<EntityObject> timesheets)
        {
            Logger.Write(LogLevel, "Handling user {0} day {1}", user, day);

            // OnDay gets the unfiltered timesheets; DayTimesheetFilter affects both the hour and
            // the break checks.
            this.OnDay?.Invoke(user, day, timesheets);

            IEnumerable<EntityObject> daysTimesheets = timesheets;
            if(DayTimesheetFilter != null)
            {
                daysTimesheets = daysTimesheets.Where(DayTimesheetFilter).ToList();
            }


            if (this.MaxHoursPerDay != null)
            {
                decimal hours = WorkingTime.GetActualHoursOfWorkSingleUser(daysTimesheets, null, day, day.AddDays(1), this.ConsiderWorkingTimeWeights);
                if (hours > this.MaxHoursPerDay.Value)
                {
                    this.OnHoursPerDayViolation?.Invoke(user, day, hours);
                }
            }

            if (this.BreakRequirements != null)
            {
                // The break check uses this instance's zero-weight and break-subtraction settings,
                // not the method defaults.
                BreakInformation breakInformation = GetBreakInformationSingleDay(daysTimesheets, IncludeZeroWeight, SubtractBreaks);

                if (!ValidateBreakDurations(breakInformation, this.BreakRequirements))
                {
                    this.OnBreakViolation?.Invoke(user, day);
                }
            }

        }
    }
}
