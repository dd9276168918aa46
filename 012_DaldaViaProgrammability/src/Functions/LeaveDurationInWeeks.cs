/*
 * Base for week-based leave-duration functions. It hands the shared base query ConvertToWeeks,
 * which divides an hour value by the weekly working hours valid on a given day.
 */
using DaldaVia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Programmability.Functions
{
    internal abstract class LeaveDurationInWeeks : LeaveDurationBase
    {
        internal LeaveDurationInWeeks() { }

        internal LeaveDurationInWeeks(DataContext context) : base(context) { }

        public static decimal ConvertToWeeks(decimal value, DateTime day, EntityObject[] weeklyHoursOfWork)
        {
            // Takes the first record whose ValidFrom to ValidUntil range contains the day, with
            // both ends inclusive; if ranges overlap, array order decides.
            dynamic weeklyHoursOfWorkForThisDay = weeklyHoursOfWork.FirstOrDefault(eo => (DateTime)eo.GetMember("ValidFrom", true) <= day && (DateTime)eo.GetMember("ValidUntil", true) >= day);
            // No matching record, or a null or zero SumHours, returns 0 instead of dividing.
            if (weeklyHoursOfWorkForThisDay == null || weeklyHoursOfWorkForThisDay.SumHours == null || weeklyHoursOfWorkForThisDay.SumHours == 0.0m) return 0.0m;
            // For example, 20 hours on a day with SumHours 40 gives 0.5 weeks.
            return value / weeklyHoursOfWorkForThisDay.SumHours;
        }

        protected override Dictionary<Guid, decimal> ProvideLeaveDurations(Guid? userUuid, DateTime? beginTime, DateTime? endTime)
        {
            return GetLeaveDurationByLeave(Context, EntityName, userUuid, beginTime, endTime, ConvertToWeeks, null);
        }
    }
}
