using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Binds a cell to a relation property. 
    /// </summary>
    [DataContract]
    public abstract class RelationCellBase : BoundCell
    {
        /// <summary>
        /// The field starts at the enum's zero value, which may not be the Ascending given by
        /// DefaultValue; DefaultValue does not set the field.
        /// </summary>
        private SortDirection sortDirection;
        private string list;
        private RelationBase relation;
        private string condition;
        private string displayProperty;
        /// <summary>
        /// Null means "not set"; the summary describes true as the effective default when nothing
        /// is configured.
        /// </summary>
        private bool? selectFirstIfNew;
        private string filterValue;

        public RelationCellBase()
        {
            // Overrides the string type set by the Cell constructor, which runs first.
            DataType = typeof(Relation);
        }

        /// <summary>
        /// Gets or sets the sort direction.
        /// </summary>
        /// <value>
        /// The sort direction.
        /// </value>
        [DefaultValue(SortDirection.Ascending)]
        public SortDirection SortDirection
        {
            get
            {
                return sortDirection;
            }
            set
            {
                sortDirection = value;
                OnPropertyChanged("SortDirection");
            }
        }

        /// <summary>
        /// Gets or sets the list.
        /// </summary>
        /// <value>The list.</value>
        [DefaultValue(null)]
        public string List
        {
            get
            {
                return list;
            }
            set
            {
                list = value;
                OnPropertyChanged("List");
            }
        }

        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        [DefaultValue(null)]
        public string Condition
        {
            get { return condition; }
            set
            {
                condition = value;
                OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Gets or sets the display property (<see cref="Cell.DataType"/> must be <see cref="string"/>).
        /// </summary>
        /// <value>
        /// The name of the display property.
        /// </value>
        [DefaultValue(null)]
        public string DisplayProperty
        {
            get { return displayProperty; }
            set
            {
                displayProperty = value;
                OnPropertyChanged("DisplayProperty");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the first matching element should be selected if last selected item is not valid. i.e., <see langword="true"/> by default.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the first matching element should be selected if last selected item is not valid; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(null)]
        public bool? SelectFirstIfNew
        {
            get { return selectFirstIfNew; }
            set
            {
                selectFirstIfNew = value;
                OnPropertyChanged("SelectFirstIfNew");
            }
        }

        /// <summary>
        /// Gets or sets the filter value.
        /// </summary>
        /// <value>
        /// The filter value.
        /// </value>
        [DefaultValue(null)]
        public string FilterValue
        {
            get { return filterValue; }
            set
            {
                filterValue = value;
                OnPropertyChanged("FilterValue");
            }
        }

        /// <summary>
        /// Gets the relation.
        /// </summary>
        /// <value>The relation.</value>
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal RelationBase Relation
        {
            get
            {
                return relation;
            }
            set
            {
                relation = value;
                OnPropertyChanged("Relation");
            }
        }
    }
}
