/*
 * Keeps an observable list of cells and turns any change to the list, or to a cell in it, into one
 * PropertyChanged for Fields on the column. The constructor creates the list and hooks its
 * CollectionChanged. On each change, added cells get a PropertyChanged handler and removed cells
 * lose it, so the column listens only to cells it holds.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Markup;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// One column of a <see cref="Section"/>, holding the fields (cells) shown one below the other.
    /// </summary>
    [ContentProperty("Fields")]
    [DataContract]
    public class SectionColumn : NamedDynamicObject
    {
        public SectionColumn() => InitializeObject();

        [DefaultValue(null)]
        public ObservableCollection<Cell> Fields { get; private set; }

        private void InitializeObject()
        {
            Fields = new ObservableCollection<Cell>();
            Fields.CollectionChanged += FieldsChanged;
        }

        private void FieldsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Cell item in e.NewItems)
                    item.PropertyChanged += FieldChanged;

            if (e.OldItems != null)
                foreach (Cell item in e.OldItems)
                    item.PropertyChanged -= FieldChanged;

            OnPropertyChanged(nameof(Fields));
        }

        private void FieldChanged(object sender, PropertyChangedEventArgs e)
        {
            // A cell's change is reported under Fields, not under the cell's own property name.
            OnPropertyChanged(nameof(Fields));
        }
    }
}
