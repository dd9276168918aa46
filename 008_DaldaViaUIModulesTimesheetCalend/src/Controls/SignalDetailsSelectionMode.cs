/*
 * Lists three selection modes: New, Add and Remove.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public enum SignalDetailsSelectionMode
    {
        New,
        Add,
        Remove
    }
}
