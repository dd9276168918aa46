using Telerik.Windows.Controls;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Modules.Administration.Events
{
    /// <summary>
    /// Event which is raised when a window is about to be added to the shell though not through the regular UI
    /// </summary>
    public class AddWindowEvent : CompositePresentationEvent<RadPane>
    {

    }
}
