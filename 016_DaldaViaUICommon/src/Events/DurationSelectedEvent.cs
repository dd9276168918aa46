using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event is raised when duration(s) was(were) selected
    /// </summary>
    public class DurationSelectedEvent : CompositePresentationEvent<IEnumerable<IDuration>>
    {
    }
}
