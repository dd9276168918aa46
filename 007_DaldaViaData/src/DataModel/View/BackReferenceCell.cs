using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    
    /// <summary>
    /// Binds the owner of an "intern" target relation (via a back reference) 
    /// of the single value to a cell. An indirect list is created and bound to 
    /// a list range which is used to create a (sortable) list/grid.
    /// </summary>
    [DataContract]
    public class BackReferenceCell : Cell
    {
        /// <summary>
        /// Flags and the height are stored as strings; DefaultValue on each property describes the
        /// text written when a value is left out.
        /// </summary>
        private string list;
        private string backReference;
        /// <summary>
        /// The DefaultValue of "False" matches the string form of a bool, so comparisons against it
        /// must be on text.
        /// </summary>
        private string showGroupPanel;
        private string showViewActions;
        private string showToolbar;
        /// <summary>
        /// DefaultValue "250" is text; nothing in this class parses it or checks that it is a
        /// number.
        /// </summary>
        private string maxHeight;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackReferenceCell" /> class.
        /// </summary>
        public BackReferenceCell()
        {

        }

        /// <summary>
        /// Gets or sets a value indicating where to find the list.
        /// </summary>
        /// <value>
        /// The list.
        /// </value>
        [DefaultValue(null)]
        public string List
        {
            get { return list; }
            set
            {
                list = value;
                OnPropertyChanged("List");
            }
        }

        /// <summary>
        /// Gets or sets the name of the back reference (defined on the entity model) 
        /// to the entity type defined by <see cref="List"/>.
        /// </summary>
        /// <value>
        /// The back reference.
        /// </value>
        [DefaultValue(null)]
        public string BackReference
        {
            get { return backReference; }
            set
            {
                backReference = value;
                OnPropertyChanged("BackReference");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the group header panel is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if group panel is visible; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue("False")]
        public string ShowGroupPanel
        {
            get {
                return showGroupPanel;
            }
            set {
                showGroupPanel = value;
                OnPropertyChanged("ShowGroupPanel");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid's view action bar is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the grid's view action bar is visible; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue("False")]
        public string ShowViewActions
        {
            get {
                return showViewActions;
            }
            set {
                showViewActions = value;
                OnPropertyChanged("ShowViewActions");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the grid's toolbar menu is visible.
        /// </summary>
        /// <value>
        /// <c>true</c> if the grid's toolbar menu is visible; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue("False")]
        public string ShowToolbar
        {
            get {
                return showToolbar;
            }
            set {
                showToolbar = value;
                OnPropertyChanged("ShowToolbar");
            }
        }

        /// <summary>
        /// Gets or sets the height of grid.
        /// </summary>
        /// <value>
        /// Maximum height in pixels of the grid. If the height is less than the number of rows, an scroll bar should show up.
        /// </value>
        [DefaultValue("250")]
        public string MaxHeight
        {
            get {
                return maxHeight;
            }
            set {
                maxHeight = value;
                OnPropertyChanged("MaxHeight");
            }
        }
    }
}
