/*
 * Describes a named section with a header, an optional vertical tab order and a collection of
 * section columns. The constructor creates the collection and hooks its CollectionChanged event.
 * Added columns get a PropertyChanged handler and removed ones lose it. Both collection edits and
 * edits inside any column therefore raise a change of SectionColumns on the section.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace DaldaVia.Data.DataModel.View
{
    [ContentProperty("SectionColumns")]
    [DataContract]
    public class Section : NamedDynamicObject
    {
        public Section() => InitializeObject();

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
        public ObservableCollection<SectionColumn> SectionColumns { get; private set; }

        protected void SectionColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only the first item of NewItems or OldItems is handled, which matches the
            // single-item Add and Remove of ObservableCollection. Replace, Move and Reset change
            // no subscriptions but still raise the notification below.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ((SectionColumn)e.NewItems[0]).PropertyChanged += SectionColumnChanged;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    ((SectionColumn)e.OldItems[0]).PropertyChanged -= SectionColumnChanged;
                    break;
                default:
                    break;
            }
            OnPropertyChanged(nameof(SectionColumns));
        }

        protected void SectionColumnChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(SectionColumns));
        }

        private void InitializeObject()
        {
            SectionColumns = new ObservableCollection<SectionColumn>();
            SectionColumns.CollectionChanged += SectionColumnsChanged;
        }
    }
}
