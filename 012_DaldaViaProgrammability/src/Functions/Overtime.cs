/*
 * Computes overtime balances in hours per user detail and substitutes them into a query as a
 * per-user case expression. The effective-date form starts from each user's latest overtime
 * correction, passes the correction dates to the actual- and planned-hours helpers and adds the
 * monthly differences to the corrected hours. The date-range form skips corrections and starts
 * every user at zero. Both forms end in the dictionary-level GetOvertime, which calls
 * GetOvertimeSingleUser once per user. Substitute picks the form from the number of arguments and
 * uses 0 as the default value for users without an entry.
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
    /// <summary>
    /// Represents the Overtime function.
    /// </summary>
    /// <example>
    /// SYS.Overtime(@UserDetailUuid, @EffectiveDate, @IncludeWeights, @IncludeLumpSumOvertime)
    /// </example>
    [BindableFunction("Overtime")]
    internal class Overtime : SelfSubstitutingFunction
    {
        #region Constructors and initialization

        internal Overtime() : base()
        {
        }

        internal Overtime(DataContext context) : base(context)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets the overtime of a all users in a specific dataContext and userDetailUuid at a certain date.
        /// </summary>
        /// <param name="dataContext">The datacontex.</param>
        /// <param name="userDetailUuid">The user detail uuid.</param>
        /// <param name="effectiveDate">The effective date.</param>
        /// <param name="includeWeights">Should weights be taken into account?</param>
        /// <param name="includeLumpSumOvertime">Should lump sum overtime be taken into account?</param>
        /// <returns></returns>
        /// <exception cref="ArgumentException">Only a date can be provided. effectiveDate</exception>
        internal static Dictionary<Guid, decimal> GetOvertime(DataContext dataContext, Guid? userDetailUuid, DateTime effectiveDate, bool includeWeights, bool includeLumpSumOvertime)
        {
            if (effectiveDate.TimeOfDay.Ticks != 0) { throw new ArgumentException("Only a date can be provided.", nameof(effectiveDate)); }

            // Each user's latest correction on or before the effective date is kept as a pair of
            // its date and its OvertimeInHours value.
            var overtimeCorrections = LastOvertimeCorrectionDate.GetLastOvertimeCorrectionDates(dataContext, userDetailUuid, effectiveDate,
                eo => new Tuple<DateTime, decimal>((DateTime)eo.GetMember("EffectiveDate"), (decimal)eo.GetMember("OvertimeInHours")));

            // Only the correction dates go to the hour helpers; the correction hours stay in
            // overtimeCorrections and become each user's starting balance.
            var overtimeDates = overtimeCorrections.ToDictionary(d => d.Key, d => d.Value.Item1);

            // The global setting is unboxed to bool, so a missing or non-bool value throws here
            // before any hours are read.
            var includeDurationTimesheetsInHoursOfWork = (bool)dataContext.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork");
            var actualHours = ActualHoursOfWork.GetActualHoursOfWorkPerMonth(dataContext, overtimeDates, userDetailUuid, effectiveDate, includeWeights, includeDurationTimesheetsInHoursOfWork);
            var plannedHours = PlannedHoursOfWork.GetPlannedHoursOfWorkPerMonth(dataContext, overtimeDates, userDetailUuid, effectiveDate, includeLumpSumOvertime);

            // The union makes sure a user who appears in only one of the three sources still gets
            // a result.
            var userIds = overtimeCorrections.Keys.Union(actualHours.Keys).Union(plannedHours.Keys).ToArray();

            return GetOvertime(overtimeCorrections, actualHours, plannedHours, userIds);
        }


        internal static Dictionary<Guid, decimal> GetOvertime(DataContext dataContext, Guid? userDetailUuid, DateTime startDate, DateTime endDate,
            bool includeWeights, bool includeLumpSumOvertime) {

            if (startDate.TimeOfDay.Ticks != 0) { throw new ArgumentException("Only a date can be provided.", nameof(startDate)); }
            if (endDate.TimeOfDay.Ticks != 0) { throw new ArgumentException("Only a date can be provided.", nameof(endDate)); }
            // Equal start and end dates are allowed and cover a single day.
            if (startDate > endDate) { throw new ArgumentException("StartDate has to be before or equal to endDate."); }

            var includeDurationTimesheetsInHoursOfWork = (bool)dataContext.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork");
            var actualHours = ActualHoursOfWork.GetActualHoursOfWorkPerMonth(dataContext, userDetailUuid, startDate, endDate, includeWeights, includeDurationTimesheetsInHoursOfWork);
            var plannedHours = PlannedHoursOfWork.GetPlannedHoursOfWorkPerMonth(dataContext, userDetailUuid, startDate, endDate, includeLumpSumOvertime);

            var userIds = actualHours.Keys.Union(plannedHours.Keys).ToArray();

            // Passing null corrections makes every user in the range start from zero.
            return GetOvertime(null, actualHours, plannedHours, userIds);
        }

        /// <summary>
        /// Folds one user's monthly hours into the correction value. With only actual hours, all of
        /// them are added; with only planned hours, all planned Hours are subtracted and Overtime
        /// is not used; with neither, the correction comes back unchanged. With both, each month
        /// counts on its own: for planned 160 and Overtime 10, actual 150 adds -10, actual 175 adds
        /// +5, and any actual value from 160 to 170 adds nothing.
        /// </summary>
        internal static decimal GetOvertimeSingleUser(decimal overtimeCorrection, Dictionary<DateTime, decimal> actualHoursOfUser, Dictionary<DateTime, PlannedHoursOfWork.PlannedHours> plannedHoursOfUser) {

            decimal result = overtimeCorrection;

            if (actualHoursOfUser != null && plannedHoursOfUser == null) {
                result += actualHoursOfUser.Sum(v => v.Value); 
            } else if (actualHoursOfUser == null && plannedHoursOfUser != null) {
                result -= plannedHoursOfUser.Sum(v => v.Value.Hours);
            } else if (actualHoursOfUser != null && plannedHoursOfUser != null) {

                // Months are taken from both dictionaries; a month missing from one side counts as
                // 0 actual hours, or as 0 planned hours with 0 Overtime.
                foreach (var yearMonth in actualHoursOfUser.Keys.Union(plannedHoursOfUser.Keys)) {

                    decimal actualHours = 0m;
                    decimal plannedHours = 0m;
                    decimal overtime = 0m;

                    if (actualHoursOfUser.ContainsKey(yearMonth)) { actualHours = actualHoursOfUser[yearMonth]; }
                    if (plannedHoursOfUser.ContainsKey(yearMonth)) {
                        plannedHours = plannedHoursOfUser[yearMonth].Hours;
                        overtime = plannedHoursOfUser[yearMonth].Overtime;
                    }

                    if (actualHours < plannedHours) {
                        result += actualHours - plannedHours;
                    } else if (actualHours > plannedHours + overtime) {
                        result += actualHours - (plannedHours + overtime);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// overtimeCorrections may be null (range form) and then every user starts at 0;
        /// actualHours and plannedHours are read with TryGetValue, so a user missing from either
        /// gets null there and falls into the matching one-sided branch of GetOvertimeSingleUser.
        /// </summary>
        internal static Dictionary<Guid, decimal> GetOvertime(Dictionary<Guid, Tuple<DateTime, decimal>> overtimeCorrections, Dictionary<Guid, Dictionary<DateTime, decimal>> actualHours, Dictionary<Guid, Dictionary<DateTime, PlannedHoursOfWork.PlannedHours>> plannedHours, Guid[] userIds) {
            return userIds.ToDictionary(
                k => k,
                k => {
                    decimal overtimeInHours = 0;
                    if (overtimeCorrections != null && overtimeCorrections.ContainsKey(k)) { overtimeInHours = overtimeCorrections[k].Item2; }

                    Dictionary<DateTime, decimal> actualHoursOfUser = null;
                    actualHours.TryGetValue(k, out actualHoursOfUser);

                    Dictionary<DateTime, PlannedHoursOfWork.PlannedHours> plannedHoursOfUser = null;
                    plannedHours.TryGetValue(k, out plannedHoursOfUser);

                    return GetOvertimeSingleUser(overtimeInHours, actualHoursOfUser, plannedHoursOfUser);
                }
            );
        }


        protected internal override DaldaViaCommonTree Substitute(AstFunction function) {

            var containingStatement = function.FindAncestor<AstStatement>();
            var sourceContexts = containingStatement.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);

            var userDetailUuidArgument = function.Children[1] as DaldaViaCommonTree;

            Dictionary<Guid, decimal> overtime = null;

            // Five children are the four-argument effective-date form and six are the
            // five-argument range form; Validate admits only these two counts.
            if (function.Children.Count == 5) {
                var effectiveDate = GetConstantValue<DateTime>(function.Children[2], sourceContexts);
                var includeWeights = GetConstantValue<bool>(function.Children[3], sourceContexts);
                var includeLumpSumOvertime = GetConstantValue<bool>(function.Children[4], sourceContexts);

                Guid userDetailUuid;
                // A constant uuid limits the computation to that user; any other expression
                // computes every user, and the case expression later picks the matching entry.
                if (TryGetConstantValue(function.Children[1], sourceContexts, out userDetailUuid)) {
                    overtime = GetOvertime(Context, userDetailUuid, effectiveDate, includeWeights, includeLumpSumOvertime);
                } else {
                    overtime = GetOvertime(Context, null, effectiveDate, includeWeights, includeLumpSumOvertime);
                }

            } else if (function.Children.Count == 6) {
                var startDate = GetConstantValue<DateTime>(function.Children[2], sourceContexts);
                var endDate = GetConstantValue<DateTime>(function.Children[3], sourceContexts);
                var includeWeights = GetConstantValue<bool>(function.Children[4], sourceContexts);
                var includeLumpSumOvertime = GetConstantValue<bool>(function.Children[5], sourceContexts);

                Guid userDetailUuid;
                if (TryGetConstantValue(function.Children[1], sourceContexts, out userDetailUuid)) {
                    overtime = GetOvertime(Context, userDetailUuid, startDate, endDate, includeWeights, includeLumpSumOvertime);
                } else {
                    overtime = GetOvertime(Context, null, startDate, endDate, includeWeights, includeLumpSumOvertime);
                }
            }

            // An empty result gets one Guid.Empty entry with 0, so CaseWhenGenerator always
            // receives at least one entry.
            if (overtime.Count == 0) {
                overtime.Add(Guid.Empty, 0.0m);
            }

            // Users with no entry in the dictionary get 0.0m as the default value.
            return CaseWhenGenerator<decimal>.CreateFromDictionary(
                containingStatement,
                sourceContexts,
                userDetailUuidArgument,
                overtime,
                0.0m
            );


        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {

            // Overtime (uuiduxpression, dateExpression, includeWeights, includeLumpSumOvertime)
            // Overtime (uuiduxpression, startDate, endDate, includeWeights, includeLumpSumOvertime)
            if (function.Children.Count != 5 && function.Children.Count != 6) {
                // Argument positions in the message count from 1 because the entry at index 0 is
                // not an argument.
                throw new ArgumentException($"Overtime requires 4 or 5 arguments. (Guid uuidExpression, DateTime effectiveDate, bool includeWeights, bool includeLumpSumOvertime) or (Guid uuidExpression, DateTime startDate, DateTime endDate, bool includeWeights, bool includeLumpSumOvertime)");
            }

            if (function.Children.Count == 5) {
                CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Nullable<Guid>));
                CheckArgumentType(function.Children[2], "effectiveDate", 2, typeof(Nullable<DateTime>));
                CheckArgumentType(function.Children[3], "includeWeights", 3, typeof(Nullable<bool>));
                CheckArgumentType(function.Children[4], "includeLumpSumOvertime", 4, typeof(Nullable<bool>));
            } else if (function.Children.Count == 6) {
                CheckArgumentType(function.Children[1], "uuidExpression", 1, typeof(Nullable<Guid>));
                CheckArgumentType(function.Children[2], "startDate", 2, typeof(Nullable<DateTime>));
                CheckArgumentType(function.Children[3], "endDate", 3, typeof(Nullable<DateTime>));
                CheckArgumentType(function.Children[4], "includeWeights", 4, typeof(Nullable<bool>));
                CheckArgumentType(function.Children[5], "includeLumpSumOvertime", 5, typeof(Nullable<bool>));
            }

            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }        
        
        #endregion
    }
}
