using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Modules.Administration.Events
{
    /// <summary>
    /// Event which is raised when an action changed and a refresh of the action list is required
    /// </summary>
    public class ActionsChangedEvent : CompositePresentationEvent<object>
    {
    }
}
