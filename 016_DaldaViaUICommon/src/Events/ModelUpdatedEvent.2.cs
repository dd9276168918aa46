/*
 * Event type whose payload is a Model; it adds no members.
 */
using DaldaVia.UI.Modules.Timesheet;using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Events
{
    public class ModelUpdatedEvent : CompositePresentationEvent<Model> {
    }
}
