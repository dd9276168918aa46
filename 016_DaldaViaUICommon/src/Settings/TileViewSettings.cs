using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.UI.Common.Settings
{
    /// <summary>
    /// The stored state of one tile of a tile view: expanded or not, and its position. Stored as a
    /// user setting; a change is forwarded by the settings as a change of the whole setting.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class TileViewSettings : INotifyPropertyChanged
    {
        private bool isExpanded;

        private int position;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        [DataMember]
        public int Position
        {
            get
            {
                return this.position;
            }
            set
            {
                if (this.position != value)
                {
                    this.position = value;
                    OnPropertyChanged("Position");
                }
            }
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
