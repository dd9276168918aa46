/*
 * Supplies the element objects for outgoing changes, keyed by sync id so that LoadChangeData can
 * return them by item id. The constructor builds each key from the element's type uuid in the
 * model and its ElementGuid.
 */
using Microsoft.Synchronization;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Sync
{
    internal sealed class ModelElementChangeDataRetriever : IChangeDataRetriever
    {
        private SyncIdFormatGroup syncidFormats;

        public ModelElementChangeDataRetriever(SyncIdFormatGroup syncidFormats, IEnumerable<ModelElement> changes, Model model)
        {
            this.syncidFormats = syncidFormats;
            // A null sequence yields an empty dictionary. Two elements that produce the same sync
            // id make Dictionary.Add throw ArgumentException.
            if (changes != null)
            {
                Changes = new Dictionary<SyncId, ModelElement>(changes.Count());
                foreach (var modelElement in changes)
                {
                    Changes.Add(DaldaViaSyncId.Create(model.GetElementUuidForModelElementType(modelElement.GetType()), modelElement.ElementGuid), modelElement);
                }
            }
            else
            {
                Changes = new Dictionary<SyncId, ModelElement>();
            }
        }

        public Dictionary<SyncId, ModelElement> Changes { get; private set; }

        public SyncIdFormatGroup IdFormats
        {
            get {
                return syncidFormats;
            }
        }

        public object LoadChangeData(LoadChangeContext loadChangeContext)
        {
            // An item id with no entry makes the dictionary indexer throw KeyNotFoundException.
            return Changes[loadChangeContext.ItemChange.ItemId];
        }
    }
}
