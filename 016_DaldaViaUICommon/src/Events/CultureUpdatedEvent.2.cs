using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class CultureUpdatedEvent : CompositePresentationEvent<object>
    {
    }
}
