using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Markup;
using System.Xml.Linq;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// An import sheet definition corresponds to how a single workbook in the datasource corresponds to a single entity in the model.
    /// (import sheet definitions are aggregated within import book definitions).
    /// </summary>
    [ContentProperty("Columns")]
    [DataContract]
    public class ImportSheetDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// Datasource columns that are to be imported (i.e. translated into their respective model attributes).
        /// </summary>
        private ObservableCollection<ImportColumnDefinition> columns;

        /// <summary>
        /// Name of the sheet in the datasource in which the values reside.
        /// </summary>
        private string sourceWorksheetName;

        /// <summary>
        /// Classname of the target entity in the data model to which the given worksheet data is to be mapped.
        /// </summary>
        private string targetModelEntityName;

        /// <summary>
        /// Name of the column in the datasource that indicates whether a line/whether an excel's worksheet row should be (at all) processed.
        /// </summary>
        private string statusColumnName;

        /// <summary>
        /// Number of the line where books start (row that includes column headers).
        /// </summary>
        private int headerRowNumber = 1;

        /// <summary>
        /// Condition (an expression on the filled entity object) under which a new row is saved; empty saves every new row.
        /// </summary>
        private string handleOnInsertExpression;

        /// <summary>
        /// Condition (an expression on the filled entity object) under which a changed row is saved; empty saves every changed row.
        /// </summary>
        private string handleOnUpdateExpression;

        /// <summary>
        /// Event for change notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSheetDefinition"/> class.
        /// </summary>
        public ImportSheetDefinition()
        {
            columns = new ObservableCollection<ImportColumnDefinition>();
            StatusColumnName = string.Empty; // CSV import does not use a status column name
        }

        /// <summary>
        /// Gets or sets the source datasource columns that are to be imported (i.e. translated into their respective model attributes).
        /// </summary>
        /// <value>The source datasource columns.</value>
        public ObservableCollection<ImportColumnDefinition> Columns
        {
            get { return columns; }
            set
            {
                if (columns != value)
                {
                    columns = value;
                    OnPropertyChanged("Columns");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the sheet in the datasource in which the values reside.
        /// </summary>
        /// <value>The name of the sheet in the datasource.</value>
        public string SourceWorksheetName
        {
            get { return sourceWorksheetName; }
            set
            {
                if (sourceWorksheetName != value)
                {
                    sourceWorksheetName = value;
                    OnPropertyChanged("SourceWorksheetName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the classname of the target entity in the data model to which the given worksheet data is to be mapped.
        /// </summary>
        /// <value>The target entity name.</value>
        public string TargetModelEntityName
        {
            get { return targetModelEntityName; }
            set
            {
                if (targetModelEntityName != value)
                {
                    targetModelEntityName = value;
                    OnPropertyChanged("TargetModelEntityName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the column in the datasource that indicates whether a line/whether an excel's worksheet row should be (at all) processed.
        /// </summary>
        /// <value>The status column.</value>
        public string StatusColumnName
        {
            get { return statusColumnName; }
            set
            {
                if (statusColumnName != value)
                {
                    statusColumnName = value;
                    OnPropertyChanged("StatusColumnName");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of the line where books start (row that includes column headers).
        /// </summary>
        /// <value>The header row number.</value>
        [DefaultValue(1)]
        public int HeaderRowNumber
        {
            get { return headerRowNumber; }
            set
            {
                if (headerRowNumber != value)
                {
                    headerRowNumber = value;
                    OnPropertyChanged("HeaderRowNumber");
                }
            }
        }

        /// <summary>
        /// Gets or sets the condition under which a new row is saved.
        /// </summary>
        public string HandleOnInsertExpression
        {
            get { return handleOnInsertExpression; }
            set
            {
                if (handleOnInsertExpression != value)
                {
                    handleOnInsertExpression = value;
                    OnPropertyChanged("HandleOnInsertExpression");
                }
            }
        }

        /// <summary>
        /// Gets or sets the condition under which a changed row is saved.
        /// </summary>
        public string HandleOnUpdateExpression
        {
            get { return handleOnUpdateExpression; }
            set
            {
                if (handleOnUpdateExpression != value)
                {
                    handleOnUpdateExpression = value;
                    OnPropertyChanged("HandleOnUpdateExpression");
                }
            }
        }

        /// <summary>
        /// Writes a sheet definition to XML.
        /// </summary>
        /// <returns>An XML representation of the given sheet definition.</returns>
        public XElement WriteXml()
        {
            XElement r = new XElement(ImportBookDefinition.Namespace + "ImportSheetDefinition",
                new XAttribute("SourceWorksheetName", SourceWorksheetName ?? string.Empty),
                new XAttribute("TargetModelEntityName", TargetModelEntityName ?? string.Empty),
                new XAttribute("StatusColumnName", StatusColumnName ?? string.Empty));

            if (HeaderRowNumber != 1)
                r.Add(new XAttribute("HeaderRowNumber", HeaderRowNumber));

            if (!string.IsNullOrEmpty(HandleOnInsertExpression))
                r.Add(new XAttribute("HandleOnInsertExpression", HandleOnInsertExpression));

            if (!string.IsNullOrEmpty(HandleOnUpdateExpression))
                r.Add(new XAttribute("HandleOnUpdateExpression", HandleOnUpdateExpression));

            foreach (var column in columns)
            {
                r.Add(column.WriteXml());
            }

            return r;
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
