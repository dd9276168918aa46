/*
 * Object-payload presentation event that adds nothing to its generic base.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events.Upgrade
{
    public class UpgradeFinishedEvent : CompositePresentationEvent<object>
    {
    }
}
