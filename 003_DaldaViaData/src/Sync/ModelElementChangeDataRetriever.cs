/*
 * Wraps a batch of changed model elements for the sync engine, keyed so that LoadChangeData can
 * return the element for each item id the engine asks about. Each key pairs the metadata uuid the
 * model assigns to the element's runtime type with the element's own guid.
 * ModelElementChangeApplier splits this same pair apart again through DaldaViaSyncId.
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
    /// Provides data for changed model elements.
    /// </summary>
    internal sealed class ModelElementChangeDataRetriever : IChangeDataRetriever
    {
        private SyncIdFormatGroup syncidFormats;

        /// <summary>
        /// Initializes a new instance of the ModelElementChangeDataRetriever class.
        /// </summary>
        /// <param name="syncidFormats">The ID formats for the change data to be retrieved.</param>
        /// <param name="changes">The changed model elements.</param>
        /// <param name="model">The model used to resolve the element type uuids.</param>
        public ModelElementChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<ModelElement> changes, Model model)
        {
            this.syncidFormats = syncidFormats;

            // A null sequence yields an empty dictionary. Otherwise Count() only sizes the
            // dictionary before the loop enumerates the sequence again.
            if (changes != null)
            {
                this.Changes = new Dictionary<SyncId, ModelElement>(changes.Count());

                foreach (var change in changes)
                {
                    // GetType() gives the concrete class, so the model must map each concrete
                    // element type to a metadata uuid. A duplicate key makes Add throw
                    // ArgumentException.
                    this.Changes.Add(DaldaViaSyncId.Create(model.GetElementUuidForModelElementType(change.GetType()), change.ElementGuid), change);
                }
            }
            else
            {
                this.Changes = new Dictionary<SyncId, ModelElement>();
            }
        }

        /// <summary>
        /// Gets the model elements retrieved by the change data retriever.
        /// </summary>
        public Dictionary<SyncId, ModelElement> Changes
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
            // An id not present in Changes makes the indexer throw KeyNotFoundException.
            return this.Changes[loadChangeContext.ItemChange.ItemId];
        }

        #endregion
    }
}
