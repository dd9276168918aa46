/*
 * Event type with an object payload; it declares no members of its own.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class RefreshModelEvent : CompositePresentationEvent<object>
    {
    }
}
