using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    /// <summary>
    /// Static entry points for working-time figures. Most methods hand off to ActualHoursOfWork,
    /// PlannedHoursOfWork, LeaveDurationBase or Overtime. CurrentHoursOfWork does its own work: it
    /// reduces a weekly schedule entity to a total, a count of working days and an average per day.
    /// </summary>
    public static class WorkingTime
    {
        /// <summary>
        /// Returns the actual hours of work for a single timesheet user based on the time needed, taking durations into account.
        /// </summary>
        public static decimal GetActualHoursOfWorkSingleUser(IEnumerable<EntityObject> timeTimesheets, IEnumerable<EntityObject> durationTimesheets, DateTime beginTime, DateTime endTime, bool includeWeights)
        {
            // Passes every argument through unchanged and returns the delegate's decimal as it is.
            return ActualHoursOfWork.GetActualHoursOfWorkSingleUser(timeTimesheets, durationTimesheets, beginTime, endTime, includeWeights);
        }


        /// <summary>
        /// Returns the planned hours of work for a single timesheet user. Takes legal holidays as well as leaves and sick leaves into account.
        /// </summary>
        public static PlannedHours GetPlannedHoursOfWorkSingleUser(EntityObject userDetail, IEnumerable<EntityObject> legalHolidays, IEnumerable<EntityObject> vacations, IEnumerable<EntityObject> sickLeaves, IEnumerable<EntityObject> weeklyHoursOfWork, DateTime beginTime, DateTime endTime, bool includeLumpSumOvertime)
        {
            var result = PlannedHoursOfWork.GetPlannedHoursOfWorkSingleUser(userDetail, legalHolidays, vacations, sickLeaves, weeklyHoursOfWork, beginTime, endTime, includeLumpSumOvertime);

            // Copies only Hours, Overtime and WorkingDays into the nested PlannedHours type. Its
            // AverageWorkingHours is then derived from those two copied values and is not taken
            // from the delegate's result.
            return new PlannedHours { Hours = result.Hours, Overtime = result.Overtime, WorkingDays = result.WorkingDays };
        }


        /// <summary>
        /// Returns the duration of leaves in a given time frame in hours.
        /// </summary>
        public static decimal GetLeaveDurationInIntervalInHoursSingleUser(EntityObject userDetail, DateTime beginTime, DateTime endTime, Dictionary<Guid, EntityObject[]> leaves, Dictionary<Guid, EntityObject[]> weeklyHoursOfWork, Dictionary<Guid, DateTime[]> legalHolidays)
        {
            // Stays zero when the user has no entry in leaves, when no leave overlaps the
            // interval, or when none of the accumulated days falls inside it.
            var durationInHours = default(decimal);

            EntityObject[] leaveEntities = null;
            if (leaves.TryGetValue(userDetail.ObjectUuid, out leaveEntities))
            {
                // The overlap test is inclusive at both ends. A leave whose EndTime equals
                // beginTime, or whose BeginTime equals endTime, is still processed.
                var relevantLeaves = leaveEntities.RemoveRelationsWithoutPermission("APP_UserDetail").Where(l => (DateTime)l.GetMember("BeginTime", true) <= endTime && (DateTime)l.GetMember("EndTime", true) >= beginTime);

                // One shared per-day accumulator is passed to every GetDuration call. Overlapping
                // leaves therefore collect into the same day keys. A leave may reach outside the
                // interval, so the dictionary can hold days that are later ignored.
                var hoursByDay = new Dictionary<DateTime, decimal>();

                foreach (var entity in relevantLeaves)
                {
                    LeaveDurationBase.GetDuration(entity, weeklyHoursOfWork, legalHolidays, null, null, hoursByDay);
                }

                if (hoursByDay.Count > 0)
                {
                    // Only the days yielded for the interval are summed, which cuts off any hours
                    // recorded for days outside beginTime..endTime. The lookup matches on exact
                    // DateTime keys, so the day values must agree with the keys GetDuration wrote.
                    var days = DaldaVia.Data.DataModel.TimeEnumerable.IntervalEndRange(beginTime, endTime, DaldaVia.Data.DataModel.TimeIntervalType.Day);

                    var durationPerDay = 0.0M;
                    foreach (var day in days)
                    {
                        // Days with no accumulated leave hours add nothing. TryGetValue resets
                        // durationPerDay on a miss, but the value is not used in that case.
                        if (hoursByDay.TryGetValue(day, out durationPerDay))
                        {
                            durationInHours = durationInHours + durationPerDay;
                        }
                    }
                }
            }

            return durationInHours;
        }


        /// <summary>
        /// Returns 0 when no schedule is valid on the day, when several overlap and the first has
        /// no positive day, or when every weekday is zero.
        /// </summary>
        public static int WorkingDaysPerWeek(EntityObject[] weeklyHoursOfWork, DateTime day)
        {
            return CurrentHoursOfWork(weeklyHoursOfWork, day).WorkingDays;
        }

        /// <summary>
        /// Returns 0 under the same conditions as WorkingDaysPerWeek, because CurrentHoursOfWork
        /// never divides when the working-day count is zero.
        /// </summary>
        public static decimal AverageHoursOfWorkPerDay(EntityObject[] weeklyHoursOfWork, DateTime day)
        {
            return CurrentHoursOfWork(weeklyHoursOfWork, day).AverageWorkingHours;
        }

        /// <summary>
        /// Picks the schedule entity valid on the given date and sums its positive weekday hours.
        /// It returns an all-zero result instead of throwing when nothing usable is found. Only a
        /// null array or a date with a time part throws.
        /// </summary>
        public static WeeklyHoursOfWork CurrentHoursOfWork(EntityObject[] weeklyHoursOfWork, DateTime day)
        {
            if (weeklyHoursOfWork == null)
            {
                throw new ArgumentNullException(nameof(weeklyHoursOfWork));
            }

            // Any non-midnight time is rejected, so callers must pass day.Date and not a
            // timestamp.
            if (day.TimeOfDay.Ticks != 0)
            {
                throw new ArgumentException("Only a date can be provided.", nameof(day));
            }

            // The validity range is inclusive on both ValidFrom and ValidUntil. A schedule ending
            // on the same date another starts makes that date match twice.
            var hoursOfWork = weeklyHoursOfWork.Where(eo => (DateTime)eo.GetMember("ValidFrom", true) <= day && (DateTime)eo.GetMember("ValidUntil", true) >= day).ToArray();

            // Both conditions only log a warning. With several matches, the code still goes on and
            // uses the first one in array order.
            if (hoursOfWork.Length == 0)
            {
                Logger.Write(LogLevel.Warning, "Could not determine weekly hours of work - none found.");
            }
            else if (hoursOfWork.Length > 1)
            {
                Logger.Write(LogLevel.Warning, "Could not determine weekly hours of work - multiple found.");
            }

            if (hoursOfWork.Length != 0)
            {
                // The entity is dynamic, so the weekday members and their comparisons are resolved
                // at runtime against whatever the entity exposes.
                dynamic entity = hoursOfWork[0];

                var totalHours = default(decimal);
                var workingDays = 0;

                // A day counts as a working day only when its hours are above zero. Example:
                // Monday to Thursday at 8, Friday at 6 and a weekend at 0 gives TotalHours 38,
                // WorkingDays 5 and an average of 7.6.
                if (entity.APP_HoursMonday > 0)
                {
                    totalHours += entity.APP_HoursMonday;
                    workingDays++;
                }

                if (entity.APP_HoursTuesday > 0)
                {
                    totalHours += entity.APP_HoursTuesday;
                    workingDays++;
                }

                if (entity.APP_HoursWednesday > 0)
                {
                    totalHours += entity.APP_HoursWednesday;
                    workingDays++;
                }

                if (entity.APP_HoursThursday > 0)
                {
                    totalHours += entity.APP_HoursThursday;
                    workingDays++;
                }

                if (entity.APP_HoursFriday > 0)
                {
                    totalHours += entity.APP_HoursFriday;
                    workingDays++;
                }

                if (entity.APP_HoursSaturday > 0)
                {
                    totalHours += entity.APP_HoursSaturday;
                    workingDays++;
                }

                if (entity.APP_HoursSunday > 0)
                {
                    totalHours += entity.APP_HoursSunday;
                    workingDays++;
                }

                // When all seven days are zero or less, control falls through to the zero result.
                // This avoids a division by zero.
                if (workingDays > 0)
                {
                    return new WeeklyHoursOfWork
                    {
                        WorkingDays = workingDays,
                        TotalHours = totalHours,
                        AverageWorkingHours = totalHours / workingDays
                    };
                }
            }

            // Shared fallback for no matching schedule and for a schedule without any positive
            // day.
            return new WeeklyHoursOfWork { AverageWorkingHours = decimal.Zero, TotalHours = decimal.Zero, WorkingDays = 0 };
        }

        public class WeeklyHoursOfWork
        {
            public decimal TotalHours { get; set; }

            public decimal AverageWorkingHours { get; set; }

            public int WorkingDays { get; set; }
        }

        /// <summary>
        /// Returned by GetPlannedHoursOfWorkSingleUser.
        /// </summary>
        public class PlannedHours
        {
            public decimal Hours { get; set; }

            public decimal Overtime { get; set; }

            public int WorkingDays { get; set; }

            /// <summary>
            /// Guards the division: zero working days yields an average of 0 instead of an
            /// exception.
            /// </summary>
            public decimal AverageWorkingHours => WorkingDays == 0 ? decimal.Zero : Hours / WorkingDays;
        }

        /// <summary>
        /// DebuggerDisplay shows just the Hours value in the debugger.
        /// </summary>
        [System.Diagnostics.DebuggerDisplay("{Hours}")]
        public class ActualHours
        {
            public decimal Hours { get; set; }
        }

        [System.Diagnostics.DebuggerDisplay("{Hours}")]
        public class Overtime
        {
            public decimal Hours { get; set; }
        }



        /// <summary>
        /// Returns the overtime of users.
        /// </summary>
        /// <param name="includeLumpSumOvertime">If set, overtime included in salary will be included in the calculation of overtime.</param>
        /// <param name="userIds">If set, calculations will be limited to the specified users. Default: all users.</param>
        public static Dictionary<Guid, Overtime> GetOvertime(DataContext dc, DateTime effectiveDate, bool includeWeights, bool includeLumpSumOvertime, Guid[] userIds)
        {
            // Rejects any non-midnight effectiveDate, with the same rule as CurrentHoursOfWork.
            if (effectiveDate.TimeOfDay.Ticks != 0)
            {
                throw new ArgumentException("Only a date can be provided.", nameof(effectiveDate));
            }

            // A null userIds means all users. An empty array means no users, so it returns an
            // empty dictionary before reading settings or data.
            if (userIds != null && userIds.Length == 0)
            {
                return new Dictionary<Guid, Overtime>();
            }

            // The global setting decides whether duration timesheets feed the actual-hours
            // calculation for each month.
            var includeDurationTimesheetsInTimesheetCheck = (bool)dc.Environment.GlobalSettings.GetMember("APP_IncludeDurationTimesheetsInHoursOfWork", true);

            //Determine last overtime correction dates and planned overtime values
            var overtimeCorrectionDates = LastOvertimeCorrectionDate.GetLastOvertimeCorrectionDates<Tuple<DateTime, decimal>>(dc, null, effectiveDate,
                eo => new Tuple<DateTime, decimal>((DateTime)eo.GetMember("EffectiveDate", true), (decimal)eo.GetMember("OvertimeInHours", true)));
            // Only the last correction date per user is passed to the per-month actual and planned
            // calculations. The full tuples, including the corrected overtime hours, go to the
            // final Overtime.GetOvertime call. Its per-user decimals are then wrapped in
            // WorkingTime.Overtime instances.
            var lastCorrectionDateAndValue = overtimeCorrectionDates.ToDictionary(g => g.Key, g => g.Value.Item1);

            //Get hours worked per month after correction date up to effective date.
            var hoursPerMonth = ActualHoursOfWork.GetActualHoursOfWorkPerMonth(dc, lastCorrectionDateAndValue, userIds, effectiveDate, includeWeights, includeDurationTimesheetsInTimesheetCheck);
            //Get planned hours per month, after correction date up to effective date.
            var plannedHoursPerMonth = PlannedHoursOfWork.GetPlannedHoursOfWorkPerMonth(dc, lastCorrectionDateAndValue, userIds, effectiveDate, includeLumpSumOvertime);
            //Determine overtime
            return global::DaldaVia.Programmability.Functions.Overtime.GetOvertime(overtimeCorrectionDates, hoursPerMonth, plannedHoursPerMonth, userIds).ToDictionary(x => x.Key, x => new WorkingTime.Overtime { Hours = x.Value });
        }
    }
}
