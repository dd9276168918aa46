using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Events
{
    public class SignalsChangedEvent : CompositePresentationEvent<Duration>
    {
    }
}
