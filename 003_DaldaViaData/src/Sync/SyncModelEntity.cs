/*
 * Pairs a model entity with its last received and last sent version anchors, which bound its sync
 * ranges.
 */
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Sync;

internal sealed class SyncModelEntity
{
    #region Public interface (+ async version for will-be-async interfaces)

    public ModelEntityBase Entity { get; set; }
    public ulong LastReceivedAnchor { get; set; }
    public ulong LastSentAnchor { get; set; }

    #endregion
}
