/*
 * Describes one tab: a header text, a nullable vertical tab order flag and an observable list of
 * sections. Setters store the value and then raise PropertyChanged under the property's name. The
 * constructor creates the section list and subscribes to it. Added sections are then watched for
 * their own property changes and removed ones are released. Both kinds of change are raised on the
 * tab as a change of Sections.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Markup;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// In XAML markup, child elements written inside a Tab are added to Sections.
    /// </summary>
    [ContentProperty("Sections")]
    [DataContract]
    public class Tab : NamedDynamicObject
    {
        /// <summary>
        /// The list must exist before any markup or code adds sections, or its change handler would
        /// miss them.
        /// </summary>
        public Tab() => InitializeObject();

        string header;
        [DefaultValue(null)]
        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                OnPropertyChanged(nameof(Header));
            }
        }

        bool? verticalTabOrder;
        /// <summary>
        /// Tab moves down the columns of the tab's sections rather than across (a section may say otherwise).
        /// </summary>
        [DefaultValue(null)]
        public bool? VerticalTabOrder
        {
            get { return verticalTabOrder; }
            set
            {
                verticalTabOrder = value;
                OnPropertyChanged(nameof(VerticalTabOrder));
            }
        }

        [DefaultValue(null)]
        public ObservableCollection<Section> Sections { get; private set; }

        private void InitializeObject()
        {
            Sections = new ObservableCollection<Section>();
            Sections.CollectionChanged += SectionsChanged;
        }

        /// <summary>
        /// Handlers are attached and detached in one place, so a section moved out of the list
        /// stops notifying this tab.
        /// </summary>
        private void SectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Section item in e.NewItems)
                    item.PropertyChanged += SectionChanged;

            if (e.OldItems != null)
                foreach (Section item in e.OldItems)
                    item.PropertyChanged -= SectionChanged;

            OnPropertyChanged(nameof(Sections));
        }

        private void SectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change inside a section is reported under the single name Sections,
            // whatever the section's own property was.
            OnPropertyChanged(nameof(Sections));
        }
    }
}
