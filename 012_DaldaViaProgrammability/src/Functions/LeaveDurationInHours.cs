/*
 * Base for hour-based leave-duration functions. It asks the shared base query for the subclass's
 * entity, with no unit conversion and no extra filter.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.Programmability.Functions
{
    internal abstract class LeaveDurationInHours : LeaveDurationBase
    {
        internal LeaveDurationInHours() { }

        internal LeaveDurationInHours(DataContext context) : base(context) { }

        protected override Dictionary<Guid, decimal> ProvideLeaveDurations(Guid? userUuid, DateTime? beginTime, DateTime? endTime)
        {
            // The two nulls are the converter and the filter, so totals stay in hours.
            return GetLeaveDurationByLeave(Context, EntityName, userUuid, beginTime, endTime, null, null);
        }
    }
}
