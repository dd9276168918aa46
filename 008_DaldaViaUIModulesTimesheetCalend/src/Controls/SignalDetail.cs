/*
 * Base class for detail views. SignalType names the selection bucket that child SignalDetailItems
 * edit when clicked, SortOrderChangeable defaults to true, and subclasses raise
 * SignalDetailSelected through OnSignalDetailSelected.
 */
using System;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public abstract class SignalDetail : System.Windows.Controls.Control
    {
        public event EventHandler<SignalDetailSelectedEventArgs> SignalDetailSelected;

        public static readonly System.Windows.DependencyProperty SortOrderChangeableProperty = System.Windows.DependencyProperty.Register("SortOrderChangeable", typeof(bool), typeof(SignalDetail), new System.Windows.PropertyMetadata(true));
        /// <summary>
        /// SignalType defaults to null. It must match a key of the view model's per-type selection
        /// map before any item below this control is clicked.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SignalTypeProperty = System.Windows.DependencyProperty.Register("SignalType", typeof(string), typeof(SignalDetail), new System.Windows.PropertyMetadata(null));

        public bool SortOrderChangeable
        {
            get { return (bool)GetValue(SortOrderChangeableProperty); }
            set { SetValue(SortOrderChangeableProperty, value); }
        }

        public string SignalType
        {
            get { return (string)GetValue(SignalTypeProperty); }
            set { SetValue(SignalTypeProperty, value); }
        }

        /// <summary>
        /// Wraps the key and mode in new event args. With no subscribers, the call does nothing.
        /// </summary>
        protected void OnSignalDetailSelected(object key, SignalDetailsSelectionMode selectionMode)
        {
            if (this.SignalDetailSelected != null)
            {
                this.SignalDetailSelected(this, new SignalDetailSelectedEventArgs(key, selectionMode));
            }
        }
    }
}
