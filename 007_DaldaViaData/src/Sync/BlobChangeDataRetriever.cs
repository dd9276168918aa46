/*
 * Supplies change data for blob changes, so that a change applier can look up a BlobIdentification
 * from an item's sync id. The constructor keys each blob by DaldaViaSyncId.Create with an empty
 * Guid and the blob id. A null sequence gives an empty map.
 */
using Microsoft.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync
{
    internal sealed class BlobChangeDataRetriever : IChangeDataRetriever
    {
        SyncIdFormatGroup syncidFormats;

        public BlobChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<BlobIdentification> changes)
        {
            this.syncidFormats = syncidFormats;
            if (changes != null)
            {
                Changes = new Dictionary<SyncId, BlobIdentification>(changes.Count());

                foreach (var change in changes)
                {
                    // If two entries share a BlobId, Add throws ArgumentException.
                    Changes.Add(DaldaViaSyncId.Create(Guid.Empty, change.BlobId), change);
                }
            }
            else
            {
                Changes = new Dictionary<SyncId, BlobIdentification>();
            }
        }

        public Dictionary<SyncId, BlobIdentification> Changes { get; private set; }

        public SyncIdFormatGroup IdFormats
        {
            get
            {
                return syncidFormats;
            }
        }

        public object LoadChangeData(LoadChangeContext loadChangeContext)
        {
            // An item id that is not in the map throws KeyNotFoundException.
            return Changes[loadChangeContext.ItemChange.ItemId];
        }
    }
}
