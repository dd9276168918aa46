using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Binds a cell to the list of an indirect list of a target relation (via a back reference) 
    /// of the collection value. The visual representation is a list table.
    /// </summary>
    [DataContract]
    public class ManyToManyRelationCell : Cell
    {
        /// <summary>
        /// All settings are names or expressions held as strings; this class stores them and raises
        /// notifications but never checks or evaluates them.
        /// </summary>
        private string list;
        private string condition;
        private string backReference;
        private string relation;
        private string selectedItemsDisplayExpression;
        private string displayProperty;
        private string assignmentCondition;
        private string groupBy;
        private string assignmentGroupByExpression;
        private string emptyGroupHeader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ManyToManyRelationCell"/> class.
        /// </summary>
        public ManyToManyRelationCell()
        {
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
            get
            {
                return condition;
            }
            set
            {
                condition = value;
                OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Gets or sets the back reference.
        /// </summary>
        /// <value>The back reference.</value>
        [DefaultValue(null)]
        public string BackReference
        {
            get
            {
                return backReference;
            }
            set
            {
                backReference = value;
                OnPropertyChanged("BackReference");
            }
        }

        /// <summary>
        /// Gets or sets the name of the relation.
        /// </summary>
        /// <value>
        /// The name of the relation.
        /// </value>
        [DefaultValue(null)]
        public string Relation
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


        /// <summary>
        /// Gets or sets the display expression of the selected items.
        /// </summary>
        /// <value>
        /// The display expression of the selected items.
        /// </value>
        [DefaultValue(null)]
        public string SelectedItemsDisplayExpression
        {
            get
            {
                return selectedItemsDisplayExpression;
            }
            set
            {
                selectedItemsDisplayExpression = value;
                // The notification name matches the property name, so a listener that watches
                // "SelectedItemsDisplayExpression" sees this change.
                OnPropertyChanged("SelectedItemsDisplayExpression");
            }
        }
    
        /// <summary>
        /// Gets or sets the display property.
        /// </summary>
        /// <value>
        /// The display property.
        /// </value>
        [DefaultValue(null)]
        public string DisplayProperty
        {
            get
            {
                return displayProperty;
            }
            set
            {
                displayProperty = value;
                // The notification name matches the property name; listeners watching
                // "DisplayProperty" on this cell are told of this change.
                OnPropertyChanged("DisplayProperty");
            }
        }



        /// <summary>
        /// Gets or sets the assignment condition.
        /// </summary>
        /// <value>
        /// The assignment condition.
        /// </value>
        [DefaultValue(null)]
        public string AssignmentCondition
        {
            get
            {
                return assignmentCondition;
            }
            set
            {
                assignmentCondition = value;
                // Kept apart from Condition, so the filter on the assignments and the filter on
                // the list can be set independently.
                OnPropertyChanged("AssignmentCondition");
            }
        }


        /// <summary>
        /// Gets or sets the group by option
        /// </summary>
        /// <value>
        /// The group by.
        /// </value>
        [DefaultValue(null)]
        public string GroupBy
        {
            get
            {
                return groupBy;
            }
            set
            {
                groupBy = value;
                OnPropertyChanged("GroupBy");
            }
        }


        /// <summary>
        /// Gets or sets the assignment groupBy expression.
        /// </summary>
        /// <value>
        /// The assignment groupBy expression.
        /// </value>
        [DefaultValue(null)]
        public string AssignmentGroupByExpression
        {
            get
            {
                return assignmentGroupByExpression;
            }
            set
            {
                assignmentGroupByExpression = value;
                OnPropertyChanged("AssignmentGroupByExpression");
            }
        }


        /// <summary>
        /// Gets or sets the empty group header.
        /// </summary>
        /// <value>
        /// The empty group header.
        /// </value>
        [DefaultValue(null)]
        public string EmptyGroupHeader
        {
            get
            {
                return emptyGroupHeader;
            }
            set
            {
                emptyGroupHeader = value;
                OnPropertyChanged("EmptyGroupHeader");
            }
        }
    }
}
