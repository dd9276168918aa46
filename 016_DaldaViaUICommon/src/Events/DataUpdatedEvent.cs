/*
 * Presentation event whose payload is a single EntityObjectTypes value.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class DataUpdatedEvent : CompositePresentationEvent<EntityObjectTypes>
    {
    }
}
