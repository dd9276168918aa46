/*
 * Holds a yes/no value for a filter together with its display text, and reports changes to either
 * through PropertyChanged. Two instances are equal when their Value matches, whatever their text,
 * and the hash code follows the same rule. Validation goes through a virtual Validate that reports
 * no error here, so IsValid stays true unless a subclass overrides it.
 */
using System.ComponentModel;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class BooleanFilterProperty : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool value;

        private string invariantFriendlyValue;

        public virtual string Error
        {
            get { return Validate(null); }
        }

        public bool IsValid
        {
            get { return string.IsNullOrEmpty(Error); }
        }

        /// <summary>
        /// Every read of a property error also raises change notices for Error and IsValid, so
        /// bound views re-read both after each validation.
        /// </summary>
        string IDataErrorInfo.this[string property]
        {
            get
            {
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
                return Validate(property);
            }
        }

        public bool Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public string InvariantFriendlyValue
        {
            get
            {
                return invariantFriendlyValue;
            }

            set
            {
                invariantFriendlyValue = value;
                OnPropertyChanged("InvariantFriendlyValue");
            }
        }

        /// <summary>
        /// InvariantFriendlyValue is ignored, so two items with the same Value and different texts
        /// are equal; null or any other type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var booleanFilterProperty = obj as BooleanFilterProperty;
            return booleanFilterProperty != null && this.Value == booleanFilterProperty.Value;
        }

        public override int GetHashCode()
        {
            // Hashing the text of Value gives one hash for true and another for false, which is
            // consistent with Equals.
            return this.Value.ToString().GetHashCode();
        }

        protected virtual string Validate(string property)
        {
            return string.Empty;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
