/*
 * One selectable filter property: the model element, its dotted Path and an invariant friendly
 * path used for export. Equality and hashing use Path alone, so two instances with the same path
 * compare equal, for example in the FirstOrDefault lookup by path or when a list selection is
 * matched. Validation returns an empty string here, so IsValid is true unless a subclass overrides
 * Validate.
 */
using System.ComponentModel;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class ModelEntityFilterProperty : INotifyPropertyChanged, IDataErrorInfo
    {
        #region event handlers
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion event handlers

        #region public properties
        /// <summary>
        /// Validates with a null property name, meaning the object as a whole.
        /// </summary>
        public virtual string Error { get { return this.Validate(null); } }

        public bool IsValid { get { return string.IsNullOrEmpty(this.Error); } }

        private ModelElement property;
        public ModelElement Property
        {
            get
            {
                return this.property;
            }

            set
            {
                this.property = value;
                this.OnPropertyChanged("Property");
            }
        }

        private string path;
        public string Path
        {
            get
            {
                return this.path;
            }

            set
            {
                this.path = value;
                this.OnPropertyChanged("Path");
            }
        }

        private string invariantFriendlyPath;
        public string InvariantFriendlyPath
        {
            get
            {
                return this.invariantFriendlyPath;
            }

            set
            {
                this.invariantFriendlyPath = value;
                this.OnPropertyChanged("InvariantFriendlyPath");
            }
        }

        /// <summary>
        /// Each lookup raises "Error" and "IsValid" before returning the per-property result from
        /// Validate.
        /// </summary>
        string System.ComponentModel.IDataErrorInfo.this[string property]
        {
            get
            {
                this.OnPropertyChanged("Error");
                this.OnPropertyChanged("IsValid");
                return this.Validate(property);
            }
        }
        #endregion public properties

        #region operators
        /// <summary>
        /// Any non-ModelEntityFilterProperty argument, including null, is unequal; otherwise only
        /// the paths are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            ModelEntityFilterProperty property = obj as ModelEntityFilterProperty;

            return (property != null && this.Path == property.Path);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because both depend only on Path.
            return this.Path.GetHashCode();
        }
        #endregion operators

        #region protected methods
        /// <summary>
        /// The base returns an empty string, meaning no error; subclasses override this to report
        /// problems.
        /// </summary>
        protected virtual string Validate(string property)
        {
            return string.Empty;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion protected methods
    }
}
