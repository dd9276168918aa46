using System;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Represents a cell that is bound to the info model.
    /// </summary>
    [DataContract]
    public class BoundCell : Cell
    {
        private string content;
        private object defaultValue;
        private string filterPath;
        /// <summary>
        /// A plain bool, unlike the other filter settings, so false here also means "not set".
        /// </summary>
        private bool filterIgnorePathInQuery;
        private string filterOperator;
        private string filterParameterName;
        /// <summary>
        /// Held as text; the summary says Convert.ToBoolean interprets it, which throws on text
        /// other than true or false and returns false for null.
        /// </summary>
        private string filterIsMandatory;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoundCell"/> class.
        /// </summary>
        public BoundCell()
        { }

        /// <summary>
        /// Gets or sets the name of the property (used to bound a cell).
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        public string Content
        {
            get
            {
                return content;
            }
            set
            {
              
                content = value;
                OnPropertyChanged("Content");
            }
        }

        /// <summary>
        /// Gets or sets the default value for creating a new entity object.</summary>
        [System.ComponentModel.DefaultValue(null)]
        public object DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
            set
            {
                this.defaultValue = value;
                this.OnPropertyChanged("DefaultValue");
            }
        }

        /// <summary>
        /// Gets or sets the path used in the where condition of the query.
        /// </summary>
        /// <value>
        /// The filter path.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        public string FilterPath
        {
            get
            {
                return filterPath;
            }
            set
            {
                filterPath = value;
                OnPropertyChanged("FilterPath");
            }
        }

        /// <summary>
        /// This parameter can be used to control, if the FilterPath should be used in the whole (XML) type filter hiearchy or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if path should be ignored in generating query; otherwise, <c>false</c>.
        /// </value>
        [System.ComponentModel.DefaultValue(false)]
        public bool FilterIgnorePathInQuery
        {
            get
            {
                return filterIgnorePathInQuery;
            }
            set
            {
                filterIgnorePathInQuery = value;
                OnPropertyChanged("FilterIgnorePathInQuery");
            }
        }

        /// <summary>
        /// Gets or sets the operator used to compare the value at <see cref="FilterPath"/> with the filter value.
        /// </summary>
        /// <value>
        /// The operator.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        public string FilterOperator
        {
            get {
                return filterOperator;
            }
            set {
                filterOperator = value;
                OnPropertyChanged("FilterOperator");
            }
        }

        /// <summary>
        /// Gets or sets the name of the filter parameter to query struct filter. Example "$MinStart".
        /// </summary>
        /// <value>
        /// The name of the filter parameter.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        public string FilterParameterName
        {
            get {
                return filterParameterName;
            }
            set {
                filterParameterName = value;
                OnPropertyChanged("FilterParameterName");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the filter mandatory.
        /// </summary>
        /// <value>
        /// A Boolean value indicating whether the struct filter parameter must be used in queries and what should happen if it is not defined. Convert.ToBoolean() is used to evaluate.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        public string FilterIsMandatory
        {
            get {
                return filterIsMandatory;
            }
            set {
                filterIsMandatory = value;
                OnPropertyChanged("FilterIsMandatory");
            }
        }

        /// <summary>
        /// Clones the <see cref="BoundCell"/>.
        /// </summary>
        /// <returns>The typed clone of the item.</returns>
        public T Clone<T>() where T : BoundCell
        {
            // Created as T, so the result is the requested subclass, but only the base properties
            // below are copied onto it.
            BoundCell clonedCell = Activator.CreateInstance<T>();

            // Copies the properties one by one: Width, LabelPosition, DataType and the subclass
            // fields are not copied; the constructor of T sets DataType.
            clonedCell.Content = Content;
            clonedCell.DefaultValue = DefaultValue;
            clonedCell.FilterPath = FilterPath;
            clonedCell.FilterIgnorePathInQuery = FilterIgnorePathInQuery;
            clonedCell.FilterOperator = FilterOperator;
            clonedCell.FilterParameterName = FilterParameterName;
            clonedCell.FilterIsMandatory = FilterIsMandatory;
            // Shares the same Hyperlink instance; the setter registers the clone as a listener on
            // it, so both cells are notified of its changes.
            clonedCell.Hyperlink = Hyperlink;
            clonedCell.Foreground = Foreground;
            clonedCell.Background = Background;          
            
            clonedCell.IsMandatory = IsMandatory;

            clonedCell.AggregateFunction = AggregateFunction;
            clonedCell.IsEnabled = IsEnabled;
            clonedCell.IsReadOnly = IsReadOnly;
            clonedCell.IsVisible = IsVisible;

            clonedCell.Header = Header;
            clonedCell.MaxWidth = MaxWidth;
            clonedCell.MinWidth = MinWidth;
            clonedCell.Name = Name;
            clonedCell.RowSpan = RowSpan;
            clonedCell.ColSpan = ColSpan;

            // The cast through object is needed because the compiler cannot convert BoundCell to T
            // directly.
            return (T)(Object)clonedCell;
        }
    }
}
