using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{

    /// <summary>
    /// Event that will be raised in case that a script should be displayed
    /// </summary>
    public class DisplayScriptEvent : CompositePresentationEvent<string>
    {
    }
}
