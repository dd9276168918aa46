/*
 * Computes worked hours per user from timesheet entities of two kinds. Time timesheets are swept
 * as begin and end events, so overlapping intervals count once at the highest open weight and
 * count nothing while a break is open. Duration timesheets add their whole length times their own
 * weight. Each public entry point builds a query-language string with parameters and runs it on
 * the data context. It then drops rows whose user detail relation may not be read, groups rows by
 * user detail identifier, and passes each group, split by the duration flag when needed, to
 * GetActualHoursOfWorkSingleUser for one range or for each month. As a query-language function,
 * Validate checks argument types and Substitute replaces the call with a case-when expression
 * keyed by user.
 */
using Antlr.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// <para>This function returns the summarized actual hours of work from
    /// Timesheet time entities connected with a User identifier. The function takes into account:
    /// </para> 
    /// <para>
    /// - if a given timesheet includes a break, the break is discounted from the total hours of work;</para><para>
    /// - a weight applied, e.g. 1 hour of work in a maintenance department is counted at a different rate than 1 hour of work in sales. 
    /// This is enabled if includeWeights argument is equal to one.</para>
    /// 
    /// </summary>
    internal class ActualHoursOfWork : SelfSubstitutingFunction
    {
        internal ActualHoursOfWork()
        { }         

        internal ActualHoursOfWork(DataContext context)
            : base(context)
        {}

        #region Public static methods

        /// <summary>
        /// Gets the actual hours of work by the specified dc.
        /// </summary>
        /// <param name="dc">The dc.</param>
        /// <param name="userDetailUuid">The user detail uuid.</param>
        /// <param name="beginTime">The begin time.</param>
        /// <param name="endTime">The end time.</param>
        /// <param name="includeWeights">The include weights.</param>
        /// <returns></returns>
        public static Dictionary<Guid, decimal> GetActualHoursOfWork(DataContext dc, Guid? userDetailUuid, DateTime beginTime, DateTime endTime, bool includeWeights, bool includeDurationTimesheets)
        {
            // Both bounds must be midnight values because the range is counted in whole days, with
            // the end day included.
            if (beginTime.TimeOfDay.Ticks != 0)            
                throw new ArgumentException("Only a date can be provided.", "beginTime");
            
            if (endTime.TimeOfDay.Ticks != 0)            
                throw new ArgumentException("Only a date can be provided.", "endTime");

            // The query end bound is the day after endTime, so timesheets starting at any time on
            // the end date are fetched. A null userDetailUuid makes the "@UserDetailUuid = Null"
            // clause true, so rows for every user are returned.
            QueryParameter[] qpArray =
                new QueryParameter[3] {
                        new QueryParameter("@BeginTime", beginTime),
                        new QueryParameter("@EndTime", endTime.AddDays(1)),
                        new QueryParameter("@UserDetailUuid", userDetailUuid)
                    };

            string tsWhere = "From T In Timesheet Where (@UserDetailUuid = Null Or @UserDetailUuid = T.UserDetail) And ";
            // This is an overlap test against [@BeginTime, @EndTime). The ">=" also fetches
            // timesheets ending exactly at beginTime, but the strict ">" filter in
            // GetActualHoursOfWorkSingleUser drops them again.
            string tsSelect = "T.BeginTime < @EndTime " +
                                "And T.EndTime >= @BeginTime " +
                                "Select New With { T.BeginTime, T.EndTime, T.WorkingTimeWeight, T.UserDetail, T.APP_IsDurationTimesheet }";
            // When duration timesheets are excluded, the extra clause keeps only rows whose
            // duration flag is null or false.
            string tsQuery = includeDurationTimesheets ?
                                tsWhere + tsSelect :
                                tsWhere + "(T.APP_IsDurationTimesheet = Null Or T.APP_IsDurationTimesheet = False) And " + tsSelect;

            // Validation of user permission on read access for UserDetails (Not Timesheets)
            var ts = dc.Select(tsQuery, qpArray).RemoveRelationsWithoutPermission("USR_UserDetail").GroupBy(t => (Guid)t.RelationIdentifiers["UserDetail"]);

            if (!includeDurationTimesheets)
            {
                // The unclipped beginTime and endTime are passed on;
                // GetActualHoursOfWorkSingleUser re-checks that they are midnight values and adds
                // the extra day itself.
                return ts.ToDictionary(t => t.Key, t => GetActualHoursOfWorkSingleUser(t.ToArray(), null, beginTime, endTime, includeWeights));
            }
            else
            {
                return ts.ToDictionary(t => t.Key, t =>                     
                {
                    // Splits one user's rows by the duration flag. Comparing the bool? with "==
                    // true" puts null flags in the false group, so the dictionary has at most the
                    // keys true and false.
                    var grouped = t.GroupBy(timesheet => (bool?)timesheet.GetMember("IsDurationTimesheet") == true).ToDictionary(g => g.Key);

                    // The missing side is passed as null for duration timesheets and as an empty
                    // array for time timesheets, which the single-user method accepts in both
                    // positions.
                    if (grouped.ContainsKey(true) && grouped.ContainsKey(false))                    
                        return GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), grouped[true].ToArray(), beginTime, endTime, includeWeights);
                    else if (!grouped.ContainsKey(true) && grouped.ContainsKey(false))                    
                        return GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), null, beginTime, endTime, includeWeights);
                    else if (grouped.ContainsKey(true) && !grouped.ContainsKey(false))
                        return GetActualHoursOfWorkSingleUser(new EntityObject[0], grouped[true].ToArray(), beginTime, endTime, includeWeights);
                    else 
                        return 0M;
                });
            }            
        }

        /// <summary>
        /// Gets the actual hours of work per month by the specified dc.
        /// </summary>
        /// <param name="dc">The dc.</param>
        /// <param name="overtimeCorrectionDates">The overtime correction dates.</param>
        /// <param name="userDetailUuid">The user detail uuid.</param>
        /// <param name="maxDate">The max date.</param>
        /// <param name="includeWeights">The include weights.</param>
        /// <returns></returns>
        public static Dictionary<Guid, Dictionary<DateTime, decimal>> GetActualHoursOfWorkPerMonth(DataContext dc, Dictionary<Guid, DateTime> overtimeCorrectionDates, Guid? userDetailUuid,
                                                                     DateTime maxDate, bool includeWeights, bool includeDurationTimesheets)
        {
            // A null identifier becomes a null array, which the internal overload treats as "all
            // users" and filters by each user's correction date.
            Guid[] userDetailUuids = userDetailUuid.HasValue ? new Guid[] { userDetailUuid.Value } : null;
            return GetActualHoursOfWorkPerMonth(dc, overtimeCorrectionDates, userDetailUuids, maxDate, includeWeights, includeDurationTimesheets);
        }

        /// <summary>
        /// Like GetActualHoursOfWork, but the explicit date range is cut into monthly slices and
        /// each user gets a dictionary keyed by each slice's EndTime.
        /// </summary>
        public static Dictionary<Guid, Dictionary<DateTime, decimal>> GetActualHoursOfWorkPerMonth(DataContext dc, Guid? userDetailUuid,
                                                                     DateTime beginDate, DateTime endDate, bool includeWeights, bool includeDurationTimesheets)
        {
            if (beginDate.TimeOfDay.Ticks != 0)            
                throw new ArgumentException("Only a date can be provided.", "beginDate");
            
            if (endDate.TimeOfDay.Ticks != 0)            
                throw new ArgumentException("Only a date can be provided.", "endDate");

            QueryParameter[] qpArray =
                new QueryParameter[3] {
                        new QueryParameter("@EndDate", endDate.AddDays(1)),
                        new QueryParameter("@BeginDate", beginDate),
                        new QueryParameter("@UserDetailUuid", userDetailUuid)
                    };

            string tsWhere = "From T In Timesheet Where (@UserDetailUuid = Null Or @UserDetailUuid = T.UserDetail) And ";
            string tsSelect = "T.BeginTime < @EndDate " +
                                "And T.EndTime >= @BeginDate " +
                                "Select New With { T.BeginTime, T.EndTime, T.WorkingTimeWeight, T.UserDetail, T.APP_IsDurationTimesheet }";
            string tsQuery = includeDurationTimesheets ?
                                tsWhere + tsSelect :
                                tsWhere + "(T.APP_IsDurationTimesheet = Null Or T.APP_IsDurationTimesheet = False) And " + tsSelect;

            // Validation of user permission on read access for UserDetails (Not Timesheets)
            return dc.Select(tsQuery, qpArray)
                   .RemoveRelationsWithoutPermission("USR_UserDetail")
                   .GroupBy(t => (Guid)t.RelationIdentifiers["UserDetail"])
                   .ToDictionary(t => t.Key,
                                 t =>
                 {
                     // Each slice's BeginTime and EndTime go to GetActualHoursOfWorkSingleUser.
                     // That method throws unless both are midnight values and treats EndTime as an
                     // included day.
                     List<Duration> durations = TimeEnumerable.IntervalDurationRange(beginDate, endDate, TimeIntervalType.Month);                                      

                     if (includeDurationTimesheets)
                     {
                         var grouped = t.GroupBy(ts => (bool?)ts.GetMember("IsDurationTimesheet") == true).ToDictionary(g => g.Key);

                         if (grouped.ContainsKey(true) && grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), grouped[true].ToArray(), d.BeginTime, d.EndTime, includeWeights));
                         else if (!grouped.ContainsKey(true) && grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), null, d.BeginTime, d.EndTime, includeWeights));
                         else if (grouped.ContainsKey(true) && !grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(new EntityObject[0], grouped[true].ToArray(), d.BeginTime, d.EndTime, includeWeights));
                         else //Should never happen as the given set of timesheets should always have values in isDurationTimesheet, and still atleadt one is group (returns above)
                             return new Dictionary<DateTime, decimal>();
                     }
                     else
                     {
                         // All of a user's rows are passed as time timesheets. Duration rows were
                         // already excluded by the query clause.
                         return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(t.ToArray(), null, d.BeginTime, d.EndTime, includeWeights));
                     }
                 });
        }

        /// <summary>
        /// Returns hours for one user between two midnight dates, end day included. Time timesheets
        /// are clipped to the range and merged by a sweep. Duration timesheets that overlap the
        /// range add their full, unclipped length.
        /// </summary>
        public static decimal GetActualHoursOfWorkSingleUser(IEnumerable<EntityObject> timeTimesheets, IEnumerable<EntityObject> durationTimesheets, DateTime beginTime, DateTime endTime, bool includeWeights)
        {
            if (beginTime.TimeOfDay.Ticks != 0)
                throw new ArgumentException("Only a date can be provided.", "beginTime");

            if (endTime.TimeOfDay.Ticks != 0)
                throw new ArgumentException("Only a date can be provided.", "endTime");
            
            // Accumulates ticks multiplied by weights; it is divided into hours only at the end.
            decimal weightedTicks = 0.0M;
            // After this line one day, for example begin and end on the same date, covers 24
            // hours.
            endTime = endTime.AddDays(1); // Enddatet er ekslusiv

            // Keeps only timesheets that overlap [beginTime, endTime) and have positive length.
            // Zero-length or reversed entries would otherwise produce events that open and close
            // nothing useful.
            timeTimesheets = timeTimesheets.Where(t => (DateTime)t.GetMember("BeginTime") < endTime &&
                                    (DateTime)t.GetMember("EndTime") > beginTime &&
                                    (DateTime)t.GetMember("EndTime") > (DateTime)t.GetMember("BeginTime")); // Filtrere datoene som ikke følger med i beregningen  

            // Each timesheet gives a begin event raised to beginTime and an end event lowered to
            // endTime, both carrying its weight. Clipping keeps begin strictly before end. Sorting
            // by Begin puts false first, so at equal times sheets close before others open, and
            // back-to-back sheets never overlap.
            var weightEvents = timeTimesheets.Select(t => new { Time = (DateTime)t.GetMember("BeginTime") > beginTime ? (DateTime)t.GetMember("BeginTime") : beginTime,
                                                          Value = ExtractWeight(t),
                                                          Begin=true })
                                 .Concat(
                                     timeTimesheets.Select(t => new
                                     {
                                         Time = (DateTime)t.GetMember("EndTime") < endTime ? (DateTime)t.GetMember("EndTime") : endTime,
                                         Value = ExtractWeight(t),
                                         Begin = false
                                     }))
                                .OrderBy(e => e.Time)
                                .ThenBy(e => e.Begin); // Filtrerer både begin- og endtidene... inkluderer begge     

            // Multiset of the weights of the currently open timesheets. Struct equality compares
            // Value and IsBreak, which Remove relies on.
            List<WorkingTimeWeight> activeWeights = new List<WorkingTimeWeight>();

            DateTime? lastTime=null;
            foreach (var weightEvent in weightEvents)
            {
                // The span since the previous event is counted only while some sheet is open.
                // lastTime is set by then, because the earliest event is always a begin event.
                // Example: sheet A from 8 to 12 with weight 1 and sheet B from 10 to 14 with
                // weight 1.5 give spans of 2h×1, 2h×1.5 and 2h×1.5. That is 8 hours with weights,
                // or 6 hours without.
                if (activeWeights.Any())
                {
                    // Any open break suppresses the whole span. A shift from 8 to 16 with a break
                    // sheet from 12 to 12:30 yields 7.5 hours.
                    if (!activeWeights.Any(a=>a.IsBreak))
                        weightedTicks += ((weightEvent.Time-lastTime.Value).Ticks
                            * (includeWeights ? activeWeights.Max(a=>a.Value) : 1));
                }

                // Remove deletes only one equal entry, so two open sheets with the same weight are
                // tracked as two entries.
                if (weightEvent.Begin)
                    activeWeights.Add(weightEvent.Value);
                else
                    activeWeights.Remove(weightEvent.Value);

                lastTime = weightEvent.Time;
            }

            // Duration timesheets are filtered by overlap only, so a sheet crossing a range
            // boundary still adds its whole length. Break-weighted sheets are skipped.
            if (durationTimesheets != null)
            {
                durationTimesheets = durationTimesheets.Where(t => (DateTime)t.GetMember("BeginTime") < endTime && (DateTime)t.GetMember("EndTime") > beginTime);

                decimal addFromDurations = durationTimesheets.Select(dts => new
                                                                        {
                                                                            TotalTicks = (decimal)((DateTime)dts.GetMember("EndTime") - (DateTime)dts.GetMember("BeginTime")).Ticks,
                                                                            Weight = ExtractWeight(dts)
                                                                        })
                                                              .Where(d => d.Weight.IsBreak == false)
                                                              .Aggregate(0M, (sum, d) => sum + d.TotalTicks * (includeWeights ? d.Weight.Value : 1)); // Adds total ticks multiplied with weight

                weightedTicks += addFromDurations;
            }

            // A TimeSpan tick is 100 ns, so one hour is 36,000,000,000 ticks. For example,
            // 288,000,000,000 weighted ticks return 8.
            return weightedTicks / TimeSpan.TicksPerHour;
        }

        /// <summary>
        /// Computes monthly hours per user from a starting point to maxDate, including maxDate. The
        /// starting point is the user's overtime correction date if there is one, otherwise the
        /// date of the user's earliest fetched timesheet.
        /// </summary>
        internal static Dictionary<Guid, Dictionary<DateTime, decimal>> GetActualHoursOfWorkPerMonth(DataContext dc, Dictionary<Guid, DateTime> overtimeCorrectionDates, Guid[] userDetailUuids,
                                                                     DateTime maxDate, bool includeWeights, bool includeDurationTimesheets)
        {
            if (maxDate.TimeOfDay.Ticks != 0)
                throw new ArgumentException("Only a date can be provided.", "maxDate");

            // Three cases shape the filter: one user, several users, or a null array meaning all
            // users. An empty array matches neither flag and falls through to the all-users
            // filter.
            bool singleUser = userDetailUuids != null && userDetailUuids.Length == 1;
            bool multipleUsers = userDetailUuids != null && userDetailUuids.Length > 1;

            List<QueryParameter> qpList = new List<QueryParameter>();
            qpList.Add(new QueryParameter("@MaxDate", maxDate));
            // Timesheets must start before the day after maxDate, so all of maxDate is included.
            qpList.Add(new QueryParameter("@MaxDatePlusOne", maxDate.AddDays(1)));

            string tsWhere = "From T In Timesheet Where ";
            string tsSelect = "T.BeginTime < @MaxDatePlusOne " +
                                "Select New With { T.BeginTime, T.EndTime, T.WorkingTimeWeight, T.UserDetail, T.APP_IsDurationTimesheet }";

            if (singleUser)
            {
                Guid singleUserUuid = userDetailUuids[0];
                qpList.Add(new QueryParameter("@UserDetailUuid", singleUserUuid));

                DateTime lastCorrectionDate;
                // With a known correction date, only timesheets ending on or after it are fetched.
                // Without one, all of the user's timesheets up to maxDate are fetched.
                if (overtimeCorrectionDates.TryGetValue(singleUserUuid, out lastCorrectionDate))
                {
                    qpList.Add(new QueryParameter("@LastOvertimeCorrectionDate", lastCorrectionDate));
                    tsWhere += "T.UserDetail = @UserDetailUuid And T.EndTime >= @LastOvertimeCorrectionDate And ";
                }
                else
                {
                    tsWhere += "T.UserDetail = @UserDetailUuid And ";
                }
            }
            else if (multipleUsers)
            {
                List<string> userConditions = new List<string>();
                int index = 0;

                // Each requested user gets its own numbered parameters. Users with a correction
                // date come first, then the rest through Except, and the shared index keeps names
                // unique. For users A (corrected) and B, A gets @UserDetailUuid0 with
                // @LastOvertimeCorrectionDate0 and B gets @UserDetailUuid1.
                foreach (var correction in overtimeCorrectionDates.Where(c => userDetailUuids.Contains(c.Key)))
                {
                    userConditions.Add(string.Format("(T.UserDetail.UserDetailUuid = @UserDetailUuid{0} And T.EndTime >= @LastOvertimeCorrectionDate{0})", index));
                    qpList.Add(new QueryParameter(string.Format("@UserDetailUuid{0}", index), correction.Key));
                    qpList.Add(new QueryParameter(string.Format("@LastOvertimeCorrectionDate{0}", index), correction.Value));
                    index++;
                }

                foreach (Guid uuidWithoutCorrection in userDetailUuids.Except(overtimeCorrectionDates.Keys))
                {
                    userConditions.Add(string.Format("(T.UserDetail.UserDetailUuid = @UserDetailUuid{0})", index));
                    qpList.Add(new QueryParameter(string.Format("@UserDetailUuid{0}", index), uuidWithoutCorrection));
                    index++;
                }

                // The per-user conditions are joined with Or and wrapped in parentheses so they
                // combine correctly with the following And clauses.
                tsWhere += "(" + string.Join(" Or ", userConditions) + ") And ";
            }
            else
            {
                // With no user list, each row is compared with the query-language function
                // :LastOvertimeCorrectionDate, called with the row's user and @MaxDate.
                tsWhere += "T.EndTime >= :LastOvertimeCorrectionDate(T.UserDetail.UserDetailUuid, @MaxDate) And ";
            }

            string tsQuery = includeDurationTimesheets ?
                                tsWhere + tsSelect :
                                tsWhere + "(T.APP_IsDurationTimesheet = Null Or T.APP_IsDurationTimesheet = False) And " + tsSelect;

            // Validation of user permission on read access for UserDetails (Not Timesheets)
            return dc.Select(tsQuery, qpList)
                   .RemoveRelationsWithoutPermission("USR_UserDetail")
                   .GroupBy(t => (Guid)t.RelationIdentifiers["UserDetail"])
                   .ToDictionary(t => t.Key,
                                 t =>
                 {
                     // .Date strips the time of the earliest BeginTime, because
                     // GetActualHoursOfWorkSingleUser rejects non-midnight bounds. A correction
                     // date from the dictionary is used as given.
                     DateTime firstDate = overtimeCorrectionDates.ContainsKey(t.Key)
                                              ? overtimeCorrectionDates[t.Key]
                                              : t.Min(ts => (DateTime)ts.GetMember("BeginTime")).Date;
                     // Month slices run from firstDate to maxDate. Their EndTime values become the
                     // keys of the user's inner dictionary.
                     List<Duration> durations = TimeEnumerable.IntervalDurationRange(firstDate, maxDate, TimeIntervalType.Month);

                     if (includeDurationTimesheets)
                     {
                         var grouped = t.GroupBy(ts => (bool?)ts.GetMember("IsDurationTimesheet") == true).ToDictionary(g => g.Key);

                         if (grouped.ContainsKey(true) && grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), grouped[true].ToArray(), d.BeginTime, d.EndTime, includeWeights));
                         else if (!grouped.ContainsKey(true) && grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(grouped[false].ToArray(), null, d.BeginTime, d.EndTime, includeWeights));
                         else if (grouped.ContainsKey(true) && !grouped.ContainsKey(false))
                             return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(new EntityObject[0], grouped[true].ToArray(), d.BeginTime, d.EndTime, includeWeights));
                         else
                             return new Dictionary<DateTime, decimal>();
                     }
                     else
                     {
                         return durations.ToDictionary(d => d.EndTime, d => GetActualHoursOfWorkSingleUser(t.ToArray(), null, d.BeginTime, d.EndTime, includeWeights));
                     }
                 });
        }

        /// <summary>
        /// Used for timesheets with no WorkingTimeWeight relation: they count at rate 1 and never
        /// as breaks.
        /// </summary>
        static readonly WorkingTimeWeight defaultWorkingTimeWeight = new WorkingTimeWeight { Value = 1.0M, IsBreak = false };

        /// <summary>
        /// A weight and break flag taken from a timesheet. As a struct it compares by value, so
        /// equal weights from different timesheets are interchangeable in the sweep list.
        /// </summary>
        struct WorkingTimeWeight
        {
            public decimal Value;
            public bool IsBreak;

            public WorkingTimeWeight(decimal value, bool isBreak)
            {
                this.Value = value;
                this.IsBreak = isBreak;
            }
        }

        /// <summary>
        /// A missing IsBreak value reads as false. A missing weight relation gives the default
        /// weight.
        /// </summary>
        static WorkingTimeWeight ExtractWeight(EntityObject timesheet)
        {            
            var r = timesheet.GetMember("WorkingTimeWeight") as EntityObject;

            if (r == null)
                return defaultWorkingTimeWeight;
            else
                return new WorkingTimeWeight { Value = (decimal)r.GetMember("Weight"), IsBreak = (r.GetMember("IsBreak") as bool?) ?? false };
        }

        #endregion

        #region Overridden methods

        /// <summary>
        /// Validates the function.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="modelElement">The model element.</param>
        /// <returns></returns>
        protected internal override bool Validate(AstFunction function, Data.DataModel.ModelElement modelElement)
        {
            // Arguments are read from children 1 to 4: user identifier, begin date, end date and
            // the include-weights flag. Each must have the nullable type checked below.
            if (function.Children.Count != 5)
                throw new ArgumentException("ActualHoursOfWork requires 4 arguments. (Guid legalEntityUuid, Guid holdingUnitUuid,\r\n" +
                                                 "DateTime date, Guid hierarchyTypeUuid, DateTime startDate, DateTime endDate)");

            CheckArgumentType(function.Children[1], "userGuidExpression", 1, typeof (Guid?));
            CheckArgumentType(function.Children[2], "beginTime", 2, typeof (DateTime?));
            CheckArgumentType(function.Children[3], "endTime", 3, typeof (DateTime?));
            CheckArgumentType(function.Children[4], "includeWeights", 4, typeof(bool?));

            return true;
        }

        /// <summary>
        /// Substitutes the specified function.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <returns></returns>
        protected internal override DaldaViaCommonTree Substitute(AstFunction function)
        {
            // The enclosing statement and its ancestors' source contexts are used to evaluate
            // constant arguments and to build the replacement expression.
            AstStatement statement = function.FindAncestor<AstStatement>();
            var sourceContexts = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(statement).Select(isc => isc.SourceContext);
            DaldaViaCommonTree identifierTree = function.Children[1] as DaldaViaCommonTree;

            // Begin date, end date and the weights flag must be evaluable as constants at
            // substitution time, since the totals are computed here rather than in the query.
            DateTime beginDate = GetConstantValue<DateTime>(function.Children[2], sourceContexts);
            DateTime endDate = GetConstantValue<DateTime>(function.Children[3], sourceContexts);
            bool includeWeights = GetConstantValue<bool>(function.Children[4], sourceContexts);

            // Whether duration timesheets count is read from global settings, not from the
            // function's arguments.
            bool includeDurationTimesheets = (bool)Context.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork");

            Guid? userDetailUuid=null;

            // A constant user identifier narrows the computation to that user. Otherwise the value
            // the call leaves in userDetailUuid is used, and a null value there means every user.
            TryGetConstantValue<Guid?>(identifierTree, sourceContexts, out userDetailUuid);
            
            var results = GetActualHoursOfWork(Context, userDetailUuid, beginDate, endDate, includeWeights, includeDurationTimesheets);

            // When no timesheets are found, a single Guid.Empty entry with 0 is added, so the
            // generator always receives at least one case.
            if (results.Count == 0)
                results.Add(Guid.Empty, 0.0M);

            // Builds a case-when expression on the user identifier argument that maps each user
            // key to its total hours, with 0 for any other value.
            return CaseWhenGenerator<decimal>.CreateFromDictionary(statement, sourceContexts, identifierTree, results, 0.0M);
            
        }

        /// <summary>
        /// The substituted expression yields a nullable decimal number of hours.
        /// </summary>
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
        #endregion
    }
}
