/*
 * Marker event with an object payload; its type alone identifies the notification.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class NewerVersionAvailableEvent : CompositePresentationEvent<object>
    {
    }
}
