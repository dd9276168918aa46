using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.Windows.Controls.Events
{
    /// <summary>
    /// Event which is raised when a formatting rule (expression of a formatting property) was changed;
    /// the payload is the property whose rule changed.
    /// </summary>
    public class FormattingExpressionHasChangedEvent : CompositePresentationEvent<object>
    {
    }
}
