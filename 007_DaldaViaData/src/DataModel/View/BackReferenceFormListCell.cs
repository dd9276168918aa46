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
    public class BackReferenceFormListCell : Cell
    {
        /// <summary>
        /// The settings are kept as strings so they can be written in the view definition as text;
        /// they are only interpreted by the code that builds the list.
        /// </summary>
        private string form;
        private string backReference;
        private string condition;
        private string sortOrder;
        /// <summary>
        /// Held as a string, not a bool, so that null means the setting is absent; the value is
        /// passed on as written.
        /// </summary>
        private string insertNewItemAtTop;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackReferenceFormListCell" /> class.
        /// </summary>
        public BackReferenceFormListCell()
        {

        }

        /// <summary>
        /// Gets or sets the name of the form.
        /// </summary>
        /// <value>
        /// The name of the form.
        /// </value>
        [DefaultValue(null)]
        public string Form
        {
            get { return form; }
            set
            {
                form = value;
                // Every setter raises a change notification even when the new value equals the old
                // one, so listeners must accept repeated notifications.
                OnPropertyChanged("Form");
            }
        }

        /// <summary>
        /// Gets or sets the name of the back reference (defined on the entity model) 
        /// to the entity type defined by <see cref="Form"/>. 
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
        /// Gets or sets the condition.
        /// </summary>
        /// <value>
        /// The condition.
        /// </value>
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
        /// Gets or sets the sort order.
        /// </summary>
        /// <value>
        /// The sort order. e.g., ,ProjectID,-ProjectName
        /// </value>
        [DefaultValue(null)]
        public string SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                OnPropertyChanged("SortOrder");
            }
        }
      
        /// <summary>
        /// Gets or sets a value indicating whether to insert the new/empty record at the top of the grid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [insert new item at top]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(null)]
        public string InsertNewItemAtTop
        {
            get
            {
                return insertNewItemAtTop;
            }
            set
            {
                insertNewItemAtTop = value;
                OnPropertyChanged("InsertNewItemAtTop");
            }
        }

    }
}
