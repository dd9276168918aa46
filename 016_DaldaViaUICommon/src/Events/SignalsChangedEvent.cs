using DaldaVia.Data.DataModel;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when the signal is changed
    /// </summary>
    public class SignalsChangedEvent : CompositePresentationEvent<Duration>
    {
    }
}
