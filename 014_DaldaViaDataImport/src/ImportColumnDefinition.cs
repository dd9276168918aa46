/*
 * Holds one column mapping of an import sheet: the source column and its type, the target
 * property, the path used to resolve a relation, flags, and formula and condition strings. Each
 * setter raises PropertyChanged only when the stored value really changes, so a bound editor is
 * notified once per actual edit. WriteXml turns the current values into a single element in the
 * ImportBookDefinition namespace. It always writes the three name and path attributes and writes
 * the rest only when they differ from their defaults.
 */
using System.ComponentModel;
using System.Xml.Linq;

namespace DaldaVia.Data.Import
{
    public class ImportColumnDefinition : INotifyPropertyChanged
    {
        private string sourceColumnName;
        private ImportColumnType sourceColumnType;
        private string targetPropertyName;

        /// <summary>
        /// For a relation column this holds "." followed by the target's display property name; for
        /// a plain property column it is empty.
        /// </summary>
        private string relationMatchPath;

        private bool optional;
        private bool isKey;

        private string preprocessFormula;
        private string postprocessFormula;

        private string handleOnInsertExpression;
        private string handleOnUpdateExpression;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImportColumnDefinition()
        {
            // WriteXml leaves out the SourceColumnType attribute while the value equals Default,
            // so a new instance serializes without it.
            this.sourceColumnType = ImportColumnType.Default;
        }

        public string SourceColumnName
        {
            get => sourceColumnName;
            set
            {
                // The comparison stops a repeated assignment of the same value from raising
                // PropertyChanged; strings compare by value here.
                if (sourceColumnName != value)
                {
                    sourceColumnName = value;
                    OnPropertyChanged(nameof(SourceColumnName));
                }
            }
        }

        public ImportColumnType SourceColumnType
        {
            get => sourceColumnType;
            set
            {
                if (sourceColumnType != value)
                {
                    sourceColumnType = value;
                    OnPropertyChanged(nameof(SourceColumnType));
                }
            }
        }

        public string TargetPropertyName
        {
            get => targetPropertyName;
            set
            {
                if (targetPropertyName != value)
                {
                    targetPropertyName = value;
                    OnPropertyChanged(nameof(TargetPropertyName));
                }
            }
        }

        public string RelationMatchPath
        {
            get => relationMatchPath;
            set
            {
                if (relationMatchPath != value)
                {
                    relationMatchPath = value;
                    OnPropertyChanged(nameof(RelationMatchPath));
                }
            }
        }

        public string NonPrefixedRelationMatchPath
        {
            // Strips at most one leading dot, so ".Name" gives "Name" and "..Name" gives ".Name";
            // null and empty values come back unchanged.
            get => (relationMatchPath != null && relationMatchPath.StartsWith(".") ? relationMatchPath.Substring(1) : relationMatchPath);
        }

        public bool Optional
        {
            get => optional; set
            {
                if (optional != value)
                {
                    optional = value;
                    OnPropertyChanged(nameof(Optional));
                }
            }
        }

        public bool IsKey
        {
            get => isKey;
            set
            {
                if (isKey != value)
                {
                    isKey = value;
                    OnPropertyChanged(nameof(IsKey));
                }
            }
        }

        public string PreprocessFormula
        {
            get => preprocessFormula;
            set
            {
                if (preprocessFormula != value)
                {
                    preprocessFormula = value;
                    OnPropertyChanged(nameof(PreprocessFormula));
                }
            }
        }

        public string PostprocessFormula
        {
            get => postprocessFormula;
            set
            {
                if (postprocessFormula != value)
                {
                    postprocessFormula = value;
                    OnPropertyChanged(nameof(PostprocessFormula));
                }
            }
        }

        /// <summary>
        /// Condition for setting the value on a new object; it sees @SourceValue and
        /// @PreprocessedValue. Empty sets it always.
        /// </summary>
        public string HandleOnInsertExpression
        {
            get => handleOnInsertExpression;
            set
            {
                if (handleOnInsertExpression != value)
                {
                    handleOnInsertExpression = value;
                    OnPropertyChanged(nameof(HandleOnInsertExpression));
                }
            }
        }

        /// <summary>
        /// Condition for setting the value on an existing object, like HandleOnInsertExpression.
        /// </summary>
        public string HandleOnUpdateExpression
        {
            get => handleOnUpdateExpression;
            set
            {
                if (handleOnUpdateExpression != value)
                {
                    handleOnUpdateExpression = value;
                    OnPropertyChanged(nameof(HandleOnUpdateExpression));
                }
            }
        }

        public XElement WriteXml()
        {
            // Null names and paths become empty strings because XAttribute does not accept a null
            // value; these three attributes are present in every element.
            var columnDefinition = new XElement(ImportBookDefinition.Namespace + nameof(ImportColumnDefinition),
                    new XAttribute(nameof(SourceColumnName), SourceColumnName ?? string.Empty),
                    new XAttribute(nameof(TargetPropertyName), TargetPropertyName ?? string.Empty),
                    new XAttribute(nameof(RelationMatchPath), RelationMatchPath ?? string.Empty)
                );
            // Optional attributes are added only when they differ from the default, so their
            // absence means Default type, false flags or an empty string.
            if (SourceColumnType != ImportColumnType.Default)
            {
                columnDefinition.Add(new XAttribute(nameof(SourceColumnType), SourceColumnType));
            }

            if (Optional)
            {
                // Only a true value is written, so a missing attribute is the only way false is
                // represented.
                columnDefinition.Add(new XAttribute(nameof(Optional), Optional));
            }

            if (this.IsKey)
            {
                columnDefinition.Add(new XAttribute(nameof(IsKey), IsKey));
            }

            // Null and empty formulas are both left out, so the XML does not tell them apart.
            if (!string.IsNullOrEmpty(PreprocessFormula))
            {
                columnDefinition.Add(new XAttribute(nameof(PreprocessFormula), PreprocessFormula));
            }

            if (!string.IsNullOrEmpty(PostprocessFormula))
            {
                columnDefinition.Add(new XAttribute(nameof(PostprocessFormula), PostprocessFormula));
            }

            // Follows the same rule as the formulas: a blank condition is omitted, which matches
            // the summary's meaning of empty.
            if (!string.IsNullOrEmpty(HandleOnInsertExpression))
            {
                columnDefinition.Add(new XAttribute(nameof(HandleOnInsertExpression), HandleOnInsertExpression));
            }

            if (!string.IsNullOrEmpty(HandleOnUpdateExpression))
            {
                columnDefinition.Add(new XAttribute(nameof(HandleOnUpdateExpression), HandleOnUpdateExpression));
            }

            return columnDefinition;
        }

        /// <summary>
        /// Does nothing when no handler is attached; otherwise it passes this instance and the
        /// given name to every subscriber.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
