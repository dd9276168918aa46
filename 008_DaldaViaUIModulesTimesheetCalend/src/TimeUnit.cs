using System;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// A span of the calendar (a month, a day) from its begin time to its end time.
    /// </summary>
    public abstract class TimeUnit : ViewModel
    {
        public DateTime BeginTime { get; protected set; }

        public DateTime EndTime { get; protected set; }
    }
}
