/*
 * Three week header display options: Full, Abbreviated or None.
 */
namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public enum WeekHeaderDisplayMode
    {
        Full,
        Abbreviated,
        None
    }
}
