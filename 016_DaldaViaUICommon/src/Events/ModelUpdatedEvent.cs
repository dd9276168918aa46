using DaldaVia.Data.DataModel;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This Event is raised when the model was altered, the event has to provide the updated model for all subscribers
    /// </summary>
    public class ModelUpdatedEvent : CompositePresentationEvent<Model>
    {
    }
}
