using System;
using System.Collections.Generic;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the current day changed
    /// </summary>
    public class DaysChangedEvent : CompositePresentationEvent<IEnumerable<DateTime>>
    {
    }
}
