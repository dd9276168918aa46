/*
 * Object-payload presentation event; all of its behaviour comes from the generic base.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class UpdateSoftwareVersionEvent : CompositePresentationEvent<object>
    {
    }
}
