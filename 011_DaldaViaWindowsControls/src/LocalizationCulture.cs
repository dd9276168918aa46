/*
 * View model that pairs a Culture with an optional parent LocalizationCulture. It raises a
 * property change notification each time either one is set, even when the new value equals the
 * old. StringLocalizationEditor fills its list with these entries and always leaves the parent
 * null.
 */
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls
{
    public class LocalizationCulture : ViewModel
    {
        private Culture culture;
        private LocalizationCulture parent;

        public Culture Culture
        {
            get
            {
                return culture;
            }
            set
            {
                culture = value;
                OnPropertyChanged("Culture");
            }
        }

        public LocalizationCulture Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
                OnPropertyChanged("Parent");
            }
        }
    }
}
