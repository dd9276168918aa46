/*
 * Presentation event with an untyped object payload and no further members.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class ModulesChangedEvent : CompositePresentationEvent<object>
    {
    }
}
