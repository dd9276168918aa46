using DaldaVia.Common;
using DaldaVia.Data.DataModel;


namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Encapsulates information for synchronization for one model entity.
    /// </summary>
    internal sealed class SyncModelEntity
    {
        /// <summary>
        /// Model element.
        /// </summary>
        public ModelEntityBase Entity { get; set; }
        /// <summary>
        /// Anchor of last received data item for this entity.
        /// </summary>
        public ulong LastReceivedAnchor { get; set; }
        /// <summary>
        /// Anchor of last sent data item for this entity.
        /// </summary>
        public ulong LastSentAnchor { get; set; }
    }
}
