/*
 * Holds a boolean filter value for binding, along with a display string, and raises
 * PropertyChanged on every set. It implements IDataErrorInfo through a virtual Validate hook, and
 * that hook returns no error here, so Error is empty and IsValid is true unless a subclass
 * overrides it.
 */
using System;
using System.ComponentModel;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class BooleanFilterProperty : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool value;
        private string invariantFriendlyValue;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual string Error { get { return Validate(null); } }

        public bool IsValid { get { return String.IsNullOrEmpty(Error); } }

        public bool Value
        {
            get {return this.value ;}
            set
            {
                this.value = value ;
                OnPropertyChanged("Value");
            }
        }

        public string InvariantFriendlyValue
        {
            get { return this.invariantFriendlyValue; }
            set
            {
                this.invariantFriendlyValue = value;
                OnPropertyChanged("InvariantFriendlyValue");
            }
        }

        public override bool Equals(object obj)
        {
            BooleanFilterProperty other = obj as BooleanFilterProperty;
            // Equality compares only Value, so two instances with different InvariantFriendlyValue
            // strings are equal.
            return (other != null) && (Value == other.Value);
        }

        public override int GetHashCode()
        {
            // Hashes from Value alone, matching Equals so equal instances give equal hashes.
            return Value.ToString().GetHashCode();
        }

        string IDataErrorInfo.this[string property]
        {
            get
            {
                // Each per-property validation query also raises change notifications for Error
                // and IsValid, so bound indicators re-read them whenever the binding engine
                // validates.
                OnPropertyChanged("Error");
                OnPropertyChanged("IsValid");
                return Validate(property);
            }
        }

        /// <summary>
        /// Returning an empty string means no error; subclasses override this to report problems
        /// for a property, or for the whole object when property is null.
        /// </summary>
        protected virtual string Validate(string property)
        {
            return string.Empty;
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
