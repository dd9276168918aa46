/*
 * Holds a list of SignalContainer items as a view model and raises a change notification for
 * Signals whenever the list is replaced.
 */
using System.Collections.Generic;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <seealso cref="DaldaVia.UI.Common.Modularity.ViewModel" />
    public class SignalGroupContainer : ViewModel
    {
        private List<SignalContainer> signals;

        /// <summary>
        /// Gets the signals.
        /// </summary>
        /// <value>
        /// The signals.
        /// </value>
        public List<SignalContainer> Signals
        {
            get
            {
                return this.signals;
            }
            set
            {
                this.signals = value;
                // Only assigning a new list notifies; adding or removing items in the current list
                // raises nothing.
                OnPropertyChanged("Signals");
            }
        }
    }
}
