/*
 * Holds one model entity with a display name and a nullable count of changes, raising
 * PropertyChanged whenever that count is assigned so that bound views refresh.
 */
namespace DaldaVia.UI.Common
{
    using System.Windows;
    using System.Windows.Controls;

    using Newtonsoft.Json;

    using DaldaVia.Data.DataModel;

    /// <summary>
    /// A sync item for change pre-/postview.
    /// </summary>
    public class SyncItem : System.ComponentModel.INotifyPropertyChanged
    {
        private int? uploads;

        private int? numberOfChanges;

        public SyncItem(ModelEntityBase modelEntity, string friendlyName)
        {
            this.ModelEntity = modelEntity;
            this.FriendlyName = friendlyName;
            // Going through the property starts the count at zero instead of null; no handler can
            // be attached yet, so the event raised here reaches nobody.
            this.NumberOfChanges = 0;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public ModelEntityBase ModelEntity { get; set; }

        public string FriendlyName { get; set; }

        public int? NumberOfChanges
        {
            get
            {
                return this.numberOfChanges;
            }
            set
            {
                this.numberOfChanges = value;
                // Raised on every assignment, even when the new count equals the old one.
                this.OnPropertyChanged("NumberOfChanges");
            }
        }

        #endregion

        #region Methods

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check skips raising it.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
