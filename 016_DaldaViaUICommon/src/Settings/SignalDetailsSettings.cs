using System;
using System.Runtime.Serialization;

namespace DaldaVia.UI.Common.Settings
{
    /// <summary>
    /// The stored state of one signal details tile: besides the tile state, its detail level and
    /// the order of its entries.
    /// </summary>
    [Serializable()]
    [DataContract]
    public class SignalDetailsSettings : TileViewSettings
    {
        private DetailLevel detailLevel;

        private SortOrder sortOrder;

        [DataMember]
        public DetailLevel DetailLevel
        {
            get
            {
                return this.detailLevel;
            }
            set
            {
                if (this.detailLevel != value)
                {
                    this.detailLevel = value;
                    OnPropertyChanged("DetailLevel");
                }
            }
        }

        [DataMember]
        public SortOrder SortOrder
        {
            get
            {
                return this.sortOrder;
            }
            set
            {
                if (this.sortOrder != value)
                {
                    this.sortOrder = value;
                    OnPropertyChanged("SortOrder");
                }
            }
        }
    }
}
