/*
 * Week-based leave duration for APP_Vacation records, which adds a filter on top of the inherited
 * conversion.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    internal class VacationDurationInWeeks : LeaveDurationInWeeks
    {
        internal VacationDurationInWeeks() { }

        internal VacationDurationInWeeks(DataContext context) : base(context) { }

        protected override string EntityName
        {
            get { return "APP_Vacation"; }
        }

        protected override Dictionary<Guid, decimal> ProvideLeaveDurations(Guid? userUuid, DateTime? beginTime, DateTime? endTime)
        {
            // Combines ConvertToWeeks, so hours are divided by that day's weekly hours, with
            // ExcludeSpecialLeaveFilter as the filter.
            return GetLeaveDurationByLeave(Context, EntityName, userUuid, beginTime, endTime, ConvertToWeeks, ExcludeSpecialLeaveFilter);
        }
    }
}
