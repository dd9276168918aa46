using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Binds a cell to a relation property. A treeview is used as visual representation.
    /// </summary>
    [DataContract]
    public class TreeViewRelationCell : RelationCellBase
    {
        /// <summary>
        /// ParentRelation must name a relation whose non-target end is the list type itself, so the
        /// list refers to itself and can form a tree.
        /// </summary>
        private string parentRelation;
        private string iconProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewRelationCell" /> class.
        /// </summary>
        public TreeViewRelationCell()
        {
            // Repeats the assignment made in the RelationCellBase constructor; it runs after the
            // base constructor and leaves the same type.
            DataType = typeof(Relation);
        }

        /// <summary>
        /// Gets or sets a self reference to one of parent entities
        /// </summary>
        /// <value>
        /// Name of a relation defined in the List. 
        /// The non-target end of the relation has to be the list type. This means that the list specified has to have a one to many relationship with itself.
        /// </value>
        [DefaultValue(null)]
        public string ParentRelation
        {
            get { return parentRelation; }
            set
            {
                parentRelation = value;
                OnPropertyChanged("ParentRelation");
            }
        }

        /// <summary>
        /// The name of the property in the list item objects which should be used to provide the icon/image via databinding.
        /// </summary>
        /// <value>
        /// The icon property.
        /// </value>
        [DefaultValue(null)]
        public string IconProperty
        {
            get { return iconProperty; }
            set
            {
                iconProperty = value;
                OnPropertyChanged("IconProperty");
            }
        }
    }
}
