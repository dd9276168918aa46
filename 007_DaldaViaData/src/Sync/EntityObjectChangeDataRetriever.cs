/*
 * Holds one batch of entity objects keyed by their 32-byte sync id, so Sync Framework can load
 * each change's data by item id. The batch flags are only passed through: ServerSyncProvider reads
 * them to call EntityObjectChangeApplier's PreApplyChanges and PostApplyChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Synchronization;


namespace DaldaVia.Data.Sync
{
    internal sealed class EntityObjectChangeDataRetriever : IChangeDataRetriever
    {
        private SyncIdFormatGroup syncidFormats;


        public EntityObjectChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<EntityObject> changes, bool isFirstBatch, bool isLastBatch, bool entityHasChanges)
        {
            this.syncidFormats = syncidFormats;
            if (changes != null)
            {
                // Keys are built like DaldaViaSyncId.Create. Add throws if two objects share an
                // entity and object uuid.
                this.Changes = new Dictionary<SyncId, EntityObject>(changes.Count());
                foreach (EntityObject eo in changes)
                {
                    this.Changes.Add(DaldaViaSyncId.Create(eo.Entity.ElementGuid, eo.ObjectUuid), eo);
                }
            }
            else
            {
                // A null change list gives an empty dictionary, so LoadChangeData throws
                // KeyNotFoundException for any item.
                this.Changes = new Dictionary<SyncId, EntityObject>();
            }
            this.IsFirstBatch = isFirstBatch;
            this.IsLastBatch = isLastBatch;
            this.EntityHasChanges = entityHasChanges;
        }


        public Dictionary<SyncId, EntityObject> Changes { get; private set; }


        public bool IsFirstBatch { get; private set; }
        public bool IsLastBatch { get; private set; }
        public bool EntityHasChanges { get; private set; }


        public SyncIdFormatGroup IdFormats
        {
            get
            {
                return this.syncidFormats;
            }
        }


        /// <summary>
        /// The lookup uses SyncId equality on the raw bytes, so the item id must have been built
        /// exactly like the keys. An item not in this batch throws KeyNotFoundException.
        /// </summary>
        public object LoadChangeData(LoadChangeContext loadChangeContext)
        {
            return this.Changes[loadChangeContext.ItemChange.ItemId];
        }
    }
}
