using System.ComponentModel;

namespace DaldaVia.UI.Common.Options
{
    /// <summary>
    /// The values of an option page: copied from the application settings when the page is created
    /// and written back by Save.
    /// </summary>
    public abstract class OptionPageModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the page's values into the application settings; true when a restart is needed
        /// for them to take effect.
        /// </summary>
        public virtual bool Save()
        {
            return false;
        }

        /// <summary>
        /// The error of the given property (null or empty when valid), as the options dialog asks for it.
        /// </summary>
        public string DoValidation(string property)
        {
            return this.Validate(property);
        }

        protected virtual string Validate(string property)
        {
            return null;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
