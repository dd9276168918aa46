/*
 * Client-side provider of the sync pair: it reads the client's changes, deletes and model changes
 * above its last sent anchors, and applies incoming changes to the client context. Its replica id
 * and version come from the shared SyncSession. Knowledge of what it has already received from the
 * server is rebuilt from stored anchors at the start of each batch. Each data batch is wrapped in
 * pre- and post-apply steps that drop and recreate cyclic foreign keys around the framework's
 * change application.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Sync
{
    internal sealed class ClientSyncProvider : SyncProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the DaldaVia.Data.Sync.ClientSyncProvider class.
        /// </summary>
        /// <param name="session">The sync session.</param>
        public ClientSyncProvider(SyncSession session)
            : base(session)
        {
            this.ReplicaId = session.ClientReplicaId;
            this.CurrentVersion = session.ClientVersion;
            // This runs in the constructor, so the client database is checked against, or stamped
            // with, the server replica id before any batch is exchanged.
            session.ClientDataContext.DbClient.VerifyOrSetServerReplicaId(session.ServerReplicaId);
        }

        /// <summary>
        /// Begins the sync batch.
        /// </summary>
        /// <param name="knowledge">The knowledge.</param>
        protected override void BeginSyncBatch(Guid entityUuid, Microsoft.Synchronization.SyncKnowledge knowledge)
        {
            // Knowledge cannot be built without a replica id; an empty one means the session
            // supplied no client replica id.
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }
            // An empty entity uuid leaves the supplied knowledge unchanged.
            if (entityUuid != Guid.Empty)
            {
                // Adds knowledge that the client has seen server changes up to its stored last
                // received anchor for this entity; for example, anchor 120 means server versions
                // up to tick 120 count as already known.
                var newKnowledge = new Microsoft.Synchronization.SyncKnowledge(base.IdFormats, new Microsoft.Synchronization.SyncId(this.SyncSession.ServerReplicaId), this.SyncSession.ClientDataContext.DbClient.GetLastReceivedAnchor(entityUuid));
                knowledge.Combine(newKnowledge);
            }
        }
        protected override void BeginModelSyncBatch(Microsoft.Synchronization.SyncKnowledge knowledge)
        {
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }
            // Works like the data case, but the model uses the session's single model anchor
            // instead of a per-entity one.
            var newKnowledge = new Microsoft.Synchronization.SyncKnowledge(base.IdFormats, new Microsoft.Synchronization.SyncId(this.SyncSession.ServerReplicaId), this.SyncSession.ModelLastReceivedAnchor);
            knowledge.Combine(newKnowledge);
        }

        protected override bool VerifySyncPartnerReplicaId(Guid syncPartnerReplicaId)
        {
            // Only the server replica id recorded in the session is accepted as a partner.
            return syncPartnerReplicaId == this.SyncSession.ServerReplicaId;
        }

        protected override IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            // Changes are read from LastSentAnchor + 1, bounded by the current client version,
            // with both passed as BitConverter bytes; LastSentAnchor 41 and ClientVersion 57 give
            // a window from 42 to 57.
            return ReadDataChanges(this.SyncSession.ClientDataContext, ((NamedDynamicObject)entity).Name, BitConverter.GetBytes(this.SyncSession.CurrentSyncEntity.LastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        protected override IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId)
        {
            // Model changes pass the anchors as numbers rather than as byte arrays.
            return this.ReadModelChanges(this.SyncSession.ModelLastSentAnchor + 1, this.SyncSession.ClientVersion, syncPartnerReplicaId);
        }

        protected override IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            // Deletes use the same window as GetDataChanges, so a retry re-reads changes and
            // deletes from the same anchor.
            return ReadDataDeletes(this.SyncSession.ClientDataContext, ((NamedDynamicObject)entity).Name, BitConverter.GetBytes(this.SyncSession.CurrentSyncEntity.LastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        protected override IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId)
        {
            return ReadModelDeletes(this.SyncSession.ClientDataContext, BitConverter.GetBytes(this.SyncSession.ModelLastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        protected override void ProcessDataChangeBatch(Microsoft.Synchronization.ConflictResolutionPolicy resolutionPolicy, Microsoft.Synchronization.ChangeBatch sourceChanges, Microsoft.Synchronization.IChangeDataRetriever changeDataRetriever, Microsoft.Synchronization.SyncKnowledge knowledge, Microsoft.Synchronization.SyncCallbacks syncCallbacks)
        {
            // A new framework applier and target are made for every batch; the target writes its
            // anchors and missing-object records into the shared session.
            var notifyingChangeApplier = new Microsoft.Synchronization.NotifyingChangeApplier(IdFormats);
            var entityObjectChangeApplier = new Sync.EntityObjectChangeApplier(this.SyncSession, PartnerType.Client, SyncSession.ClientDataContext, IdFormats);
            // The cast assumes the batch came with an EntityObjectChangeDataRetriever; its first
            // and last flags and change count steer the foreign-key handling.
            var entityObjectChangeDataRetriever = (Sync.EntityObjectChangeDataRetriever)changeDataRetriever;

            // Cyclic foreign keys are dropped before the first non-empty batch of an entity and
            // recreated after its last one, so the intermediate batches are applied without them.
            entityObjectChangeApplier.PreApplyChanges(this, entityObjectChangeDataRetriever.IsFirstBatch, entityObjectChangeDataRetriever.IsLastBatch, entityObjectChangeDataRetriever.Changes.Count > 0, this.SyncSession.CurrentSyncStep);
            // ApplyChanges calls back into the target's TryGetDestinationVersion and
            // SaveItemChange for each change in the batch.
            notifyingChangeApplier.ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, knowledge, new Microsoft.Synchronization.ForgottenKnowledge(), entityObjectChangeApplier, this.SyncSessionContext, syncCallbacks);
            entityObjectChangeApplier.PostApplyChanges(this, entityObjectChangeDataRetriever.IsFirstBatch, entityObjectChangeDataRetriever.IsLastBatch, entityObjectChangeDataRetriever.Changes.Count > 0, this.SyncSession.CurrentSyncStep);
        }

        protected override void ProcessModelChangeBatch(Microsoft.Synchronization.ConflictResolutionPolicy resolutionPolicy, Microsoft.Synchronization.ChangeBatch sourceChanges, object changeDataRetriever, Microsoft.Synchronization.SyncKnowledge knowledge)
        {
            var notifyingChangeApplier = new Microsoft.Synchronization.NotifyingChangeApplier(IdFormats);
            var modelElementChangeApplier = new Sync.ModelElementChangeApplier(this.SyncSession, PartnerType.Client, IdFormats);

            // Model changes pass no session context and empty callbacks, so applying them raises
            // no progress or conflict events.
            notifyingChangeApplier.ApplyChanges(resolutionPolicy, sourceChanges, (Microsoft.Synchronization.IChangeDataRetriever)changeDataRetriever, knowledge, new Microsoft.Synchronization.ForgottenKnowledge(), modelElementChangeApplier, null, new Microsoft.Synchronization.SyncCallbacks());
        }

        protected override DaldaVia.Data.DataModel.Model GetModel()
        {
            return this.SyncSession.ClientModel;
        }
    }
}
