/*
 * View model for one ranked word in the signal details list; its selection state is read live from
 * the shared signal details view model, which is fetched from the composition catalog at
 * construction.
 */
using System.Linq;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.TimesheetCalendar.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    public class SignalDetailContainer : ViewModel
    {
        public SignalDetailContainer()
        {
            SignalDetailsViewModel = CompositionCatalog.Current.GetExportedValue<SignalDetailsViewModel>();
        }

        public RankedWord RankedWord { get; set; }

        public bool IsSelected
        {
            get
            {
                // Uses LINQ Contains with default object equality, so every read reflects the
                // current selection, but no change event is raised on its own;
                // NotifyPropertyChanged lets assembly code announce it.
                return SignalDetailsViewModel.SelectedSignalDetails.Contains<object>(RankedWord);
            }
        }

        private SignalDetailsViewModel SignalDetailsViewModel { get; set; }

        internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
