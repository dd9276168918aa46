using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Modules.Administration.Events
{
    /// <summary>
    /// Event which is raised when the view changed and a refresh of the view list is required
    /// </summary>
    public class ViewsChangedEvent : CompositePresentationEvent<object>
    {
    }
}
