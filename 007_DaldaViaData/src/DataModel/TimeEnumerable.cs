/*
 * Splits a date range into consecutive day, week, month, quarter or year intervals and returns one
 * value per interval, built by a selector from the interval's start and end. Both public methods
 * funnel into IntervalRange. IntervalDurationRange turns each interval into a Duration, and
 * IntervalEndRange keeps only each end date under OnlyContained handling. IntervalHandling decides
 * how intervals crossing the range edges are treated, and which handlings each interval type
 * accepts differs.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using DaldaVia.Common;

namespace DaldaVia.Data.DataModel
{
    public static class TimeEnumerable
    {
        /// <summary>
        /// Enumerates all dates inclusively between startDate and endDate, at the given granularity
        /// </summary>
        public static List<Duration> IntervalDurationRange(DateTime startDate, DateTime endDate, TimeIntervalType timeIntervalType, IntervalHandling intervalHandling = IntervalHandling.Partial, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
        {
            // The default Partial handling is accepted only for Day and Month; Week, Quarter and
            // Year throw ArgumentException unless another handling is passed.
            return IntervalRange(startDate, endDate, timeIntervalType, intervalHandling, (x, y) => new Duration(x, y), firstDayOfWeek);
        }

        /// <summary>
        /// Enumerates all dates inclusively between startDate and endDate, at the given granularity
        /// </summary>
        public static List<DateTime> IntervalEndRange(DateTime startDate, DateTime endDate, TimeIntervalType timeIntervalType, DayOfWeek firstDayOfWeek = DayOfWeek.Sunday)
        {
            return IntervalRange(startDate, endDate, timeIntervalType, IntervalHandling.OnlyContained, (x, y) => y, firstDayOfWeek);
        }

        /// <summary>
        /// Enumerates all dates inclusively between startDate and endDate, at the given granularity
        /// </summary>
        static List<T> IntervalRange<T>(DateTime startDate, DateTime endDate, TimeIntervalType timeIntervalType, IntervalHandling intervalHandling, Func<DateTime, DateTime, T> valueSelector, DayOfWeek firstDayOfWeek)
        {
            if (startDate > endDate)
                throw new ArgumentException("StartDate has to be before or equal to endDate.");

            var result = new List<T>();
            // Intervals start from midnight of startDate, while endDate keeps its time of day in
            // every comparison below.
            var d1 = startDate.Date;
            
            switch (timeIntervalType)
            {
                // Handling is ignored for days: each date from startDate.Date up to endDate
                // becomes an interval whose start and end are the same date.
                case TimeIntervalType.Day:
                    while (d1 <= endDate)
                    {
                        result.Add(valueSelector(d1, d1));
                        d1 = d1.AddDays(1);
                    }
                    break;
                case TimeIntervalType.Month:
                    // d1 moves back to the 1st of its month, and e1 is the last day of that month,
                    // found as the 1st of the next month minus one day.
                    d1 = d1.AddDays(-(d1.Day - 1));
                    var e1 = (d1.AddMonths(1)).AddDays(-1);
                    // For an endDate on 10 May, startMonth is 1 June and endMonth is 31 May, the
                    // last day of endDate's month.
                    var startMonth = (endDate.AddDays(-(endDate.Day - 1))).AddMonths(1);
                    var endMonth = startMonth.AddDays(-1);

                    switch (intervalHandling)
                    {
                        case IntervalHandling.OnlyContained:
                            
                            // Months are emitted while their last day is not after endDate, so a
                            // range ending on 10 May stops after April.
                            while (e1 <= endDate)
                            {
                                result.Add(valueSelector(d1, e1));
                                d1 = d1.AddMonths(1);
                                e1 = (d1.AddMonths(1)).AddDays(-1);
                            }
                            break;
                        case IntervalHandling.Partial:
                            // Covers every month the range touches, clamping the first start to
                            // startDate and the last end to endDate: 15 March to 10 May gives 15
                            // to 31 March, 1 to 30 April and 1 to 10 May.
                            while (e1 <= endMonth)
                            {
                                result.Add(valueSelector(
                                    d1 > startDate ? d1 : startDate,
                                    e1 < endDate ? e1 : endDate));
                                // e1 is recomputed from the new d1 rather than stepped by a month,
                                // so month lengths of 28 to 31 days come out exactly.
                                d1 = d1.AddMonths(1);
                                e1 = (d1.AddMonths(1)).AddDays(-1);
                            }
                            break;
                        case IntervalHandling.Extend:
                            // Same months as Partial but with whole-month bounds, so the first and
                            // last intervals may reach outside the range.
                            while (e1 <= endMonth)
                            {
                                result.Add(valueSelector(
                                    d1,
                                    e1));
                                d1 = d1.AddMonths(1);
                                e1 = (d1.AddMonths(1)).AddDays(-1);
                            }
                            break;
                        default:
                            throw new ArgumentException(string.Format("TimeEnumerable does not support IntervalHandling {0} for {1} yet.", intervalHandling.ToString(), timeIntervalType.ToString()));
                    }
                    break;
                case TimeIntervalType.Quarter:
                    // d1 moves back to the first month of its quarter, counting from January: for
                    // May, (5-1)%3 = 1, giving April.
                    d1 = d1.AddMonths(-((d1.Month - 1) % 3));
                    d1 = d1.AddDays(-(d1.Day - 1));

                    var e2 = (d1.AddMonths(3)).AddDays(-1);

                    switch (intervalHandling)
                    {
                        case IntervalHandling.OnlyContained:
                            while (e2 <= endDate)
                            {
                                result.Add(valueSelector(d1, e2));
                                d1 = d1.AddMonths(3);
                                e2 = (d1.AddMonths(3)).AddDays(-1);
                            }
                            break;
                        case IntervalHandling.Extend:
                            var startQuarter = (endDate.AddMonths(-((d1.Month - 1) %3))).AddDays(-(d1.Day - 1));
                            var endQuarter = (startQuarter.AddMonths(3)).AddDays(-1);

                            while (e2 <= endQuarter)
                            {
                                result.Add(valueSelector(d1, e2));
                                d1 = d1.AddMonths(3);
                                e2 = (d1.AddMonths(3)).AddDays(-1);
                            }
                            break;
                        default:
                            throw new ArgumentException(string.Format("TimeEnumerable does not support IntervalHandling {0} for {1} yet.", intervalHandling.ToString(), timeIntervalType.ToString()));
                    }
                    break;
                case TimeIntervalType.Year:
                    // d1 becomes 1 January of startDate's year and e3 becomes 31 December.
                    d1 = d1.AddMonths(-(d1.Month - 1));
                    d1 = d1.AddDays(-(d1.Day - 1));
                    var e3 = (d1.AddYears(1)).AddDays(-1);

                    switch (intervalHandling)
                    {
                        case IntervalHandling.OnlyContained:
                            while (e3 <= endDate)
                            {
                                result.Add(valueSelector(d1, e3));
                                d1 = d1.AddYears(1);
                                e3 = (d1.AddYears(1)).AddDays(-1);
                            }
                            break;
                        case IntervalHandling.Extend:
                            var startYear = (endDate.AddMonths(-(d1.Month - 1))).AddDays(-(d1.Day - 1));
                            var endYear = (startYear.AddYears(1)).AddDays(-1);
                            while (e3 <= endYear)
                            {
                                result.Add(valueSelector(d1, e3));
                                d1 = d1.AddYears(1);
                                e3 = (d1.AddYears(1)).AddDays(-1);
                            }
                            break;
                        default:
                            throw new ArgumentException(string.Format("TimeEnumerable does not support IntervalHandling {0} for {1} yet.", intervalHandling.ToString(), timeIntervalType.ToString()));
                    }
                    break;
                case TimeIntervalType.Week:
                    // The result of FirstDayOfWeek is where the first week begins; each week then
                    // runs from d1 to d1 plus six days.
                    d1 = d1.FirstDayOfWeek(firstDayOfWeek);
                    var e4 = d1.AddDays(6);

                    switch (intervalHandling)
                    {
                        case IntervalHandling.OnlyContained:
                            while (e4 <= endDate)
                            {
                                result.Add(valueSelector(d1, e4));
                                d1 = d1.AddDays(7);
                                e4 = d1.AddDays(6);
                            }
                            break;
                        case IntervalHandling.Extend:
                            // Weeks are emitted while their last day is not after the value
                            // LastDayOfWeek gives for endDate.
                            var lastWeek = endDate.LastDayOfWeek(firstDayOfWeek);
                            
                            while (e4 <= lastWeek)
                            {
                                result.Add(valueSelector(d1, e4));
                                d1 = d1.AddDays(7);
                                e4 = d1.AddDays(6);
                            }
                            break;
                        default:
                            throw new ArgumentException(string.Format("TimeEnumerable does not support IntervalHandling {0} for {1} yet.", intervalHandling.ToString(), timeIntervalType.ToString()));
                    }
                    break;
                default:
                    throw new ArgumentException(string.Format("TimeEnumerable does not support TimeIntervalType {0} yet.", timeIntervalType.ToString()));
            }
            return result;
        }
    }
}
