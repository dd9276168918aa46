using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data.Import.Events;

namespace DaldaVia.UI.Import.Events
{
    /// <summary>
    /// Event raised to perform an import
    /// </summary>
    public class PerformImportEvent : CompositePresentationEvent<PerformImportEventArgs>
    {
    }
}
