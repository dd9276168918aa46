using System;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised every minute...
    /// </summary>
    public class MinuteEvent : DaldaVia.UI.Modules.Timesheet.Events.Presentation.CompositePresentationEvent<Object>
    {
    }
}
