/*
 * Wraps a batch of changed entity objects for the sync engine. The constructor keys each object by
 * a sync id built from its entity's element guid and its object uuid. LoadChangeData later hands
 * back the object whose id the engine asks for. The batch flags are stored as given and only
 * exposed through read-only properties.
 */
using Microsoft.Synchronization;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using System.Data.SqlClient;
using System;
using System.Collections;
using System.Data.Common;
using DaldaVia.Data;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Provides data for changed entity objects.
    /// </summary>
    internal sealed class EntityObjectChangeDataRetriever : IChangeDataRetriever
    {
        /// <summary>
        /// Returned unchanged by IdFormats, so the engine reads the ids in this batch with the
        /// formats the caller supplied.
        /// </summary>
        private SyncIdFormatGroup syncidFormats;

        /// <summary>
        /// Initializes a new instance of the EntityObjectChangeDataRetriever class.
        /// </summary>
        /// <param name="syncidFormats">The ID formats for the change data to be retrieved.</param>
        /// <param name="changes">The changed entities.</param>
        /// <param name="isFirstBatch">Indicates whether the change data retriever is the first batch in a sync session.</param>
        /// <param name="isLastBatch">Indicates whether the change data retriever is the last batch in a sync session.</param>
        /// <param name="entityHasChanges">Indicates whether the change data retriever has changes.</param>
        public EntityObjectChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<EntityObject> changes, bool isFirstBatch, bool isLastBatch, bool entityHasChanges)
        {
            this.syncidFormats = syncidFormats;

            if (changes != null)
            {
                // Count() only sizes the dictionary; the loop enumerates the sequence again, so a
                // lazy sequence is evaluated twice.
                this.Changes = new Dictionary<SyncId, EntityObject>(changes.Count());

                foreach (var change in changes)
                {
                    // The key pairs the entity's ElementGuid with the object's ObjectUuid, and
                    // LoadChangeData looks objects up by that key. Add throws ArgumentException if
                    // two objects yield the same pair.
                    this.Changes.Add(DaldaViaSyncId.Create(change.Entity.ElementGuid, change.ObjectUuid), change);
                }
            }
            else
            {
                // A null sequence yields an empty dictionary, so Changes is never null.
                this.Changes = new Dictionary<SyncId, EntityObject>();
            }

            this.IsFirstBatch = isFirstBatch;
            this.IsLastBatch = isLastBatch;
            this.EntityHasChanges = entityHasChanges;
        }

        /// <summary>
        /// Gets the entities retrieved by the change data retriever.
        /// </summary>
        public Dictionary<SyncId, EntityObject> Changes
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a value indicating whether this change data retriever is the first batch in a sync session.
        /// </summary>
        public bool IsFirstBatch
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a value indicating whether this change data retriever is the last batch in a sync session.
        /// </summary>
        public bool IsLastBatch
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets a value indicating whether this change data retriever has changes.
        /// </summary>
        public bool EntityHasChanges
        {
            get;
            private set;
        }

        #region IChangeDataRetriever members

        /// <summary>
        /// Gets the ID formats for the change data to be retrieved.
        /// </summary>
        public SyncIdFormatGroup IdFormats
        {
            get { return this.syncidFormats; }
        }

        /// <summary>
        /// Gets the change data for the specified change. 
        /// </summary>
        /// <param value="loadChangeContext">The context for a change for which the change data is requested.</param>
        public object LoadChangeData(LoadChangeContext loadChangeContext)
        {
            // Looks up the item the engine is loading; an id that was not built in the constructor
            // makes the indexer throw KeyNotFoundException.
            return this.Changes[loadChangeContext.ItemChange.ItemId];
        }

        #endregion
    }
}
