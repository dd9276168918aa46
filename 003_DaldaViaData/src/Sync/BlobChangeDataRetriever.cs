/*
 * Supplies blob identifications to Sync Framework by sync id. The constructor indexes the given
 * blobs under ids built from an empty entity uuid and each BlobId, and LoadChangeData returns the
 * entry for the item being applied. A null change list yields an empty index.
 */
using Microsoft.Synchronization;
using System;
using System.Linq;
using System.Collections.Generic;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync
{
    internal sealed class BlobChangeDataRetriever : IChangeDataRetriever
    {
        private SyncIdFormatGroup syncidFormats;

        /// <summary>
        /// Gets the changes loaded with this retriever.
        /// </summary>
        public Dictionary<SyncId, BlobIdentification> Changes { get; private set; }

        public SyncIdFormatGroup IdFormats { get { return syncidFormats; } }

        public BlobChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<BlobIdentification> changes)
        {
            this.syncidFormats = syncidFormats;
            if (changes != null)
            {
                Changes = new Dictionary<SyncId, BlobIdentification>(changes.Count());
                foreach (var item in changes)
                {
                    // Add throws on a duplicate BlobId, since both entries would map to the same
                    // sync id.
                    Changes.Add(DaldaViaSyncId.Create(Guid.Empty, item.BlobId), item);
                }
            }
            else
            {
                Changes = new Dictionary<SyncId, BlobIdentification>();
            }
        }

        public object LoadChangeData(LoadChangeContext loadChangeContext)
        {
            // The indexer throws KeyNotFoundException if the item id was not among the changes
            // given to the constructor.
            return Changes[loadChangeContext.ItemChange.ItemId];
        }
    }
}
