using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.Administration.Events
{
    /// <summary>
    /// Event that is raised when a model element was deleted
    /// </summary>
    public class ModelElementDeletedEvent : CompositePresentationEvent<Tuple<Guid, DataContextConnection>>
    {
    }
}
