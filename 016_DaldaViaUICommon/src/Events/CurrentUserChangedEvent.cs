using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the current user changed
    /// </summary>
    public class CurrentUserChangedEvent : CompositePresentationEvent<object>
    {
    }
}
