using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;
using System.Xml.Linq;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Defines how the file provided by the datasource corresponds to entities in the data model (i.e. what sheets go where).
    /// </summary>
    [ContentProperty("Sheets")]
    public class ImportBookDefinition : INotifyPropertyChanged
    {
        /// <summary>
        /// XML namespace used to identify tags of an ImportBookDefinition.
        /// </summary>
        public static readonly XNamespace Namespace = "clr-namespace:DaldaVia.Data.Import;assembly=DaldaVia.Data.Import";

        /// <summary>
        /// Collection of Sheets that correspond to how data are to be interpreted and mapped.
        /// </summary>
        private ObservableCollection<ImportSheetDefinition> sheets;

        /// <summary>
        /// Datasource import provider implementation to be used e.g. "xlsx".
        /// </summary>
        private string sourceProvider;

        /// <summary>
        /// Event for change notification.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportBookDefinition" /> class with XLSX source provider.
        /// </summary>
        public ImportBookDefinition()
        {
            sheets = new ObservableCollection<ImportSheetDefinition>();
            sourceProvider = ImportEngineFactory.XlsxEngine;
        }

        /// <summary>
        /// Gets or sets collection of Sheets that correspond to how data are to be interpreted and mapped.
        /// </summary>
        /// <value>The sheets collection.</value>
        public ObservableCollection<ImportSheetDefinition> Sheets
        {
            get { return sheets; }
            set
            {
                if (sheets != value)
                {
                    sheets = value;
                    OnPropertyChanged("Sheets");
                }
            }
        }

        /// <summary>
        /// Gets or sets the datasource import provider implementation to be used e.g. "xlsx".
        /// </summary>
        /// <value>The data source import provider.</value>
        public string SourceProvider
        {
            get { return sourceProvider; }
            set
            {
                if (sourceProvider != value)
                {
                    sourceProvider = value;
                    OnPropertyChanged("SourceProvider");
                }
            }
        }

        /// <summary>
        /// Gets or sets the save report value. The value is forced/assumed to be true.
        /// </summary>
        /// <value>The save report value.</value>
        [System.Obsolete("The value is forced/assumed to be true.")]
        public bool SaveReport
        {
            get { return true; }

            set
            {
                // do nothing.
            }
        }

        /// <summary>
        /// Reads an import book definition from serialized XAML.
        /// </summary>
        /// <param name="xaml">XAML string representation of an import book definition</param>
        /// <returns>An import book definition corresponding to the parsed XAML string representation.</returns>
        public static ImportBookDefinition ReadXaml(string xaml)
        {
            if (!string.IsNullOrEmpty(xaml))
            {
                return (ImportBookDefinition)System.Xaml.XamlServices.Parse(xaml);
            }
            else
            {
                return new ImportBookDefinition();
            }
        }

        /// <summary>
        /// Writes an import book representation as XML element. Mainly used to debug.
        /// </summary>
        /// <returns>XML representation of an import book.</returns>
        public XElement WriteXML()
        {
            System.Xml.Linq.XElement x = new XElement(Namespace + "ImportBookDefinition",
                new XAttribute("SourceProvider", this.SourceProvider));

            foreach (ImportSheetDefinition w in this.Sheets)
            {
                x.Add(w.WriteXml());
            }
            return x;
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
