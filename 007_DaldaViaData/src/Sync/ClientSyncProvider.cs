using System;
using System.Collections.Generic;
using Microsoft.Synchronization;
using DaldaVia.Data.DataModel;
using DaldaVia.Common;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// The client sync provider.
    /// </summary>
    internal sealed class ClientSyncProvider : SyncProviderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSyncProvider"/> class.
        /// </summary>
        /// <param name="session">The client sync session.</param>
        public ClientSyncProvider(SyncSession session)
            : base(session)
        {
            // Client replica ID and version come from the session before the server replica ID is
            // verified against the local database.
            this.ReplicaId = session.ClientReplicaId;
            this.CurrentVersion = session.ClientVersion;
            session.ClientDataContext.DbClient.VerifyOrSetServerReplicaId(session.ServerReplicaId);
        }

        /// <summary>
        /// Called when a sync batch at the client replica is starting.
        /// </summary>
        /// <param name="entityUuid">The entity UUID.</param>
        /// <param name="knowledge">The client replica knowledge to update.</param>
        protected override void BeginSyncBatch(Guid entityUuid, SyncKnowledge knowledge)
        {
            // Knowledge cannot be built without a replica ID, so a sync batch must not start
            // before it is set.
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }

            if (entityUuid != Guid.Empty)
            {
                // Combines knowledge of the server replica up to the last anchor received for this
                // entity, so those server changes are not sent again.
                SyncKnowledge entityKnowledge = new SyncKnowledge(IdFormats, new SyncId(this.SyncSession.ServerReplicaId), this.SyncSession.ClientDataContext.DbClient.GetLastReceivedAnchor(entityUuid));
                knowledge.Combine(entityKnowledge);
            }
        }

        /// <summary>
        /// Called when a model sync batch at the client replica is starting.
        /// </summary>
        /// <param name="knowledge">The client replica knowledge to update.</param>
        protected override void BeginModelSyncBatch(SyncKnowledge knowledge)
        {
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }

            SyncKnowledge entityKnowledge = new SyncKnowledge(IdFormats, new SyncId(this.SyncSession.ServerReplicaId), this.SyncSession.ModelLastReceivedAnchor);
            knowledge.Combine(entityKnowledge);
        }

        /// <summary>
        /// Verifies the Sync Partner Replica ID.
        /// </summary>
        /// <param name="syncPartnerReplicaId">Sync Partner Replica ID.</param>
        /// <returns>True if the sync partner replica ID is valid.  False if the sync partner replica id is invalid.</returns>
        protected override bool VerifySyncPartnerReplicaId(Guid syncPartnerReplicaId)
        {
            return syncPartnerReplicaId == this.SyncSession.ServerReplicaId;
        }

        /// <summary>
        /// Gets data changes.
        /// </summary>
        /// <returns>An enumerable of data changes.</returns>
        protected override IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            // Sends changes from the version after the last sent anchor up to the current client
            // version; for example anchor 41 and version 50 select versions 42 to 50.
            return ReadDataChanges(this.SyncSession.ClientDataContext, entity.Name, BitConverter.GetBytes(SyncSession.CurrentSyncEntity.LastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        /// <summary>
        /// Gets model changes.
        /// </summary>
        /// <returns>An enumerable of model changes.</returns>
        protected override IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId)
        {
            return ReadModelChanges(this.SyncSession.ModelLastSentAnchor + 1, this.SyncSession.ClientVersion, syncPartnerReplicaId);
        }

        protected override IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            return ReadDataDeletes(this.SyncSession.ClientDataContext, entity.Name, BitConverter.GetBytes(SyncSession.CurrentSyncEntity.LastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        protected override IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId)
        {
            return ReadModelDeletes(this.SyncSession.ClientDataContext, BitConverter.GetBytes(SyncSession.ModelLastSentAnchor + 1), BitConverter.GetBytes(this.SyncSession.ClientVersion), syncPartnerReplicaId);
        }

        /// <summary>
        /// Processes the data change batch.
        /// </summary>
        /// <param name="resolutionPolicy">The resolution policy for this batch.</param>
        /// <param name="sourceChanges">The source changes.</param>
        /// <param name="changeDataRetriever">The change data retriever object that is used to get data to apply.</param>
        /// <param name="knowledge">The knowledge for this batch.</param>
        /// <param name="syncCallbacks">Sync callbacks for progress and error reporting.</param>
        protected override void ProcessDataChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks)
        {
            // Use a change batch to apply changes
            var changeApplier = new NotifyingChangeApplier(IdFormats);
            var applyTarget = new EntityObjectChangeApplier(this.SyncSession, PartnerType.Client, this.SyncSession.ClientDataContext, IdFormats);

            var EOdataRetriever = (EntityObjectChangeDataRetriever)changeDataRetriever;

            // Pre and post hooks bracket the applier so first and last batch handling happens
            // around each batch.
            applyTarget.PreApplyChanges(this, EOdataRetriever.IsFirstBatch, EOdataRetriever.IsLastBatch, EOdataRetriever.Changes.Count > 0, this.SyncSession.CurrentSyncStep);
            try
            {
                changeApplier.ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, knowledge, new ForgottenKnowledge(), applyTarget, this.SyncSessionContext, syncCallbacks);
            }
            finally
            {
                applyTarget.PostApplyChanges(this, EOdataRetriever.IsFirstBatch, EOdataRetriever.IsLastBatch, EOdataRetriever.Changes.Count > 0, this.SyncSession.CurrentSyncStep);
            }
        }

        /// <summary>
        /// Processes the model change batch.
        /// </summary>
        /// <param name="resolutionPolicy">The resolution policy for this batch.</param>
        /// <param name="sourceChanges">The source changes.</param>
        /// <param name="changeDataRetriever">The change data retriever object that is used to get data to apply.</param>
        /// <param name="knowledge">The knowledge for this batch.</param>
        protected override void ProcessModelChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncKnowledge knowledge)
        {
            // Use a change batch to apply changes
            NotifyingChangeApplier changeApplier = new NotifyingChangeApplier(IdFormats);
            ModelElementChangeApplier applyTarget = new ModelElementChangeApplier(this.SyncSession, PartnerType.Client, IdFormats);

            // Model changes apply with no session context and fresh callbacks, so no progress or
            // error reporting reaches the caller.
            changeApplier.ApplyChanges(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, knowledge, new ForgottenKnowledge(),
                applyTarget, null, new SyncCallbacks());
        }

        /// <summary>
        /// Gets the model on the client.
        /// </summary>
        /// <returns>The client model.</returns>
        protected override DataModel.Model GetModel()
        {
            return this.SyncSession.ClientModel;
        }
    }
}
