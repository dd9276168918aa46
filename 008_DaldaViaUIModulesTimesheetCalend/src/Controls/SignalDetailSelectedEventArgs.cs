/*
 * Carries the selected detail's key and selection mode from SignalDetail to SignalDetailSelected
 * handlers. Handlers can reassign both values.
 */
using System;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class SignalDetailSelectedEventArgs : EventArgs
    {
        public SignalDetailSelectedEventArgs(object key, SignalDetailsSelectionMode selectionMode)
        {
            Key = key;
            SelectionMode = selectionMode;
        }

        public object Key { get; set; }

        public SignalDetailsSelectionMode SelectionMode { get; set; }
    }
}
