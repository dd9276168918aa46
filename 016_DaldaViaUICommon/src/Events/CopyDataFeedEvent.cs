using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{

    /// <summary>
    /// Event that will be raised in case that datafeed should be copied to the clipboard
    /// </summary>
    public class CopyDataFeedEvent : CompositePresentationEvent<string>
    {
    }
}
