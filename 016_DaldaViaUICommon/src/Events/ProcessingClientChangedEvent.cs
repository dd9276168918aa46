using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the processing client has changed
    /// </summary>
    public class ProcessingClientChangedEvent : CompositePresentationEvent<object>
    {
    }
}
