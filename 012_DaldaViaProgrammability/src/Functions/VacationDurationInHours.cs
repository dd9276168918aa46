/*
 * Hour-based leave duration for APP_Vacation records, which adds a filter that the inherited hour
 * query omits.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    internal class VacationDurationInHours : LeaveDurationInHours
    {
        internal VacationDurationInHours() { }

        internal VacationDurationInHours(DataContext context) : base(context) { }

        protected override string EntityName
        {
            get { return "APP_Vacation"; }
        }

        protected override Dictionary<Guid, decimal> ProvideLeaveDurations(Guid? userUuid, DateTime? beginTime, DateTime? endTime)
        {
            // Null leaves hours unconverted; ExcludeSpecialLeaveFilter is passed as the filter
            // argument.
            return GetLeaveDurationByLeave(Context, EntityName, userUuid, beginTime, endTime, null, ExcludeSpecialLeaveFilter);
        }
    }
}
