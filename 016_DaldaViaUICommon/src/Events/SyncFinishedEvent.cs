/*
 * Presentation event that carries a single EntityObjectTypes value as its payload.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class SyncFinishedEvent : CompositePresentationEvent<EntityObjectTypes>
    {
        // This even is raised as soon as a Sync of a local replicate has been finished
    }
}
