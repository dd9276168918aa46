/*
 * Declares an event type whose payload is an EntityObjectTypes value.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Events
{
    public class SyncFinishedEvent : CompositePresentationEvent<EntityObjectTypes>
    {
    }
}
