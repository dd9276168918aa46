using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the user has changed the application language
    /// </summary>
    public class LocalizationUpdatedEvent : CompositePresentationEvent<object>
    {
    }
}
