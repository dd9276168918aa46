/*
 * Models a form as a collection of tabs plus display settings, and turns any change inside a tab
 * into a PropertyChanged for Tabs. The constructor creates the Tabs collection and hooks its
 * CollectionChanged event. Each added tab gets a PropertyChanged handler and each removed tab
 * loses it, and both kinds of event re-raise PropertyChanged named Tabs. The other setters store
 * their value and raise PropertyChanged with their own name. GetModelEntity looks the entity up by
 * ModelEntityName in the model of the given data context.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Markup;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A form: tabs of sections of columns of fields (cells) showing one entity object.
    /// </summary>
    [ContentProperty("Tabs")]
    [DataContract]
    public class Form : View
    {
        public Form() => InitializeObject();

        /// <summary>
        /// The private setter means only this class assigns Tabs, and only InitializeObject does,
        /// so the CollectionChanged subscription stays on the collection in use.
        /// </summary>
        [DefaultValue(null)]
        public ObservableCollection<Tab> Tabs { get; private set; }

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

        string includeClause;
        [DefaultValue(null)]
        public string IncludeClause
        {
            get { return includeClause; }
            set
            {
                includeClause = value;
                OnPropertyChanged(nameof(IncludeClause));
            }
        }

        double? width;
        [DefaultValue(null)]
        public double? Width
        {
            get { return width; }
            set
            {
                width = value;
                OnPropertyChanged(nameof(Width));
            }
        }

        bool? useParametersAsDefaultValues;
        [DefaultValue(null)]
        public bool? UseParametersAsDefaultValues
        {
            get { return useParametersAsDefaultValues; }
            set
            {
                useParametersAsDefaultValues = value;
                OnPropertyChanged(nameof(UseParametersAsDefaultValues));
            }
        }

        /// <summary>
        /// A plain bool, unlike the nullable settings nearby, so it is false when unset, matching
        /// DefaultValue(false).
        /// </summary>
        bool autoRefreshOnDataUpdates;
        [DefaultValue(false)]
        public bool AutoRefreshOnDataUpdates
        {
            get { return autoRefreshOnDataUpdates; }
            set
            {
                autoRefreshOnDataUpdates = value;
                OnPropertyChanged(nameof(AutoRefreshOnDataUpdates));
            }
        }

        bool? verticalTabOrder;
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

        /// <summary>
        /// Returns the entity the form shows, from the model of the given data context.
        /// </summary>
        public ModelEntityBase GetModelEntity(IDataContext dataContext)
        {
            // dataContext is dereferenced directly and must not be null.
            return dataContext.Model.Entities[ModelEntityName];
        }

        private void InitializeObject()
        {
            Tabs = new ObservableCollection<Tab>();
            Tabs.CollectionChanged += TabsCollectionChanged;
        }

        /// <summary>
        /// A Replace carries both lists, so in one event the new tab is hooked and the old one
        /// unhooked.
        /// </summary>
        private void TabsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Tab item in e.NewItems)
                    item.PropertyChanged += TabPropertyChanged;

            if (e.OldItems != null)
                foreach (Tab item in e.OldItems)
                    item.PropertyChanged -= TabPropertyChanged;

            // Raised for every collection change, including moves and resets that carry no item
            // lists.
            OnPropertyChanged(nameof(Tabs));
        }

        /// <summary>
        /// The tab's own property name is dropped; listeners only learn that Tabs changed.
        /// </summary>
        private void TabPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Tabs));
        }
    }
}
