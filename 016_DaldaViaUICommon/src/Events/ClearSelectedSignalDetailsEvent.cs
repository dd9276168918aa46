/*
 * Presentation event with an untyped object payload; only its type identifies it.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class ClearSelectedSignalDetailsEvent : CompositePresentationEvent<object>
    {
    }
}
