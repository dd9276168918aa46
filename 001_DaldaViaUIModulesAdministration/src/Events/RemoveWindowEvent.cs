using Telerik.Windows.Controls;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Modules.Administration.Events
{
    /// <summary>
    /// Event which is raised when a window should be removed from the shell.
    /// </summary>
    public class RemoveWindowEvent : CompositePresentationEvent<RadPane>
    {

    }
}
