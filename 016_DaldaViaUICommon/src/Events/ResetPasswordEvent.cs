using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the password has to be reset.
    /// </summary>
    public class ResetPasswordEvent : CompositePresentationEvent<object>
    {
    }
}
