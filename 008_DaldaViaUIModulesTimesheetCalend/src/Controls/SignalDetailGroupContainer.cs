/*
 * Wraps one Detail and passes "Signals" to the inherited OnPropertyChanged on every assignment.
 */
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class SignalDetailGroupContainer : ViewModel
    {
        private Detail signals;

        public Detail Signals { get { return signals; } set { signals = value; OnPropertyChanged("Signals"); } }
    }
}
