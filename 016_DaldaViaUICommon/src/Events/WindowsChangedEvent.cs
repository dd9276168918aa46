/*
 * Empty presentation event over an object payload; only its type distinguishes it.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class WindowsChangedEvent : CompositePresentationEvent<object>
    {
    }
}
