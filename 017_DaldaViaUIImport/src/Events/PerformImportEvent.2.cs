using DaldaVia.Data.Import.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Import.Events
{
    /// <summary>
    /// Raise this event when you like to publish data using import protocol.
    /// </summary>
    public class PerformImportEvent : CompositePresentationEvent<PerformImportEventArgs>
    {
    }
}
