/*
 * Event type with an object payload; it adds no members.
 */
using DaldaVia.UI.Modules.Timesheet;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events.Upgrade
{
    public class UpgradeFinishedEvent : CompositePresentationEvent<object>
    { }
}
