/*
 * Applies incoming row changes of one entity to a data context on behalf of Sync Framework's
 * NotifyingChangeApplier. TryGetDestinationVersion reports the local version of each incoming
 * item, or marks the item missing so it is reinserted. SaveItemChange then writes creates and
 * updates, queues deletes into the session, and schedules referenced blobs for fetching. Every
 * saved change also records its entity in the session's received or sent anchor list, depending on
 * which side this applier works for. PreApplyChanges and PostApplyChanges bracket the batches by
 * dropping and recreating cyclic foreign-key constraints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Sync
{
    internal sealed class EntityObjectChangeApplier : Microsoft.Synchronization.INotifyingChangeApplierTarget
    {
        private Microsoft.Synchronization.SyncIdFormatGroup syncIdFormatGroup;
        private DataContext dataContext;
        private SyncSession syncSession;
        /// <summary>
        /// Client means changes are written into the client context and the partner is the server;
        /// Server means the reverse. This choice selects the replica ids, the model, the anchor
        /// list and the blob direction.
        /// </summary>
        private PartnerType partnerType;
        /// <summary>
        /// contains uuids of entities which are currently targetted in the current 
        /// EntityObjectChangeDataRetriever instance. (used for hasn't changed optimization)
        /// </summary>
        private HashSet<Guid> targetEntities = new HashSet<Guid>();

        public EntityObjectChangeApplier(SyncSession syncSession, PartnerType partnerType, DataContext context, Microsoft.Synchronization.SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;
            this.dataContext = context;
            this.syncIdFormatGroup = syncIdFormatGroup;
        }

        public Microsoft.Synchronization.SyncIdFormatGroup IdFormats { get { return this.syncIdFormatGroup; } }

        public Guid SyncPartnerReplicaId
        {
            get
            {
                return this.partnerType == PartnerType.Client ? this.syncSession.ServerReplicaId : this.syncSession.ClientReplicaId;
            }
        }

        public Guid ReplicaId
        {
            get
            {
                return this.partnerType == PartnerType.Client ? this.syncSession.ClientReplicaId : this.syncSession.ServerReplicaId;
            }
        }

        public void PreApplyChanges(SyncProviderBase syncProvider, bool isFirstBatch, bool isLastBatch, bool entityHasChanges, SyncStep syncStep)
        {
            // Optimize performance in benchmarks - performance does not matter for data import
            if (isFirstBatch && entityHasChanges && syncStep != SyncStep.DataImport)
            {
                // Runs only for the first batch of an entity that has changes, and never during a
                // data import.
                syncProvider.ExecuteOnDbClient((DbClient dbClient, ModelEntityBase syncEntity) =>
                {
                    dbClient.DropCyclicRelationForeignKeyConstraints(syncEntity as ModelEntity);
                });
            }
        }

        public void PostApplyChanges(SyncProviderBase syncProvider, bool isFirstBatch, bool isLastBatch, bool entityHasChanges, SyncStep syncStep)
        {
            // Optimize performance in benchmarks - performance does not matter for data import
            if (isLastBatch && entityHasChanges && syncStep != SyncStep.DataImport)
            {
                // Runs only after the last batch of an entity that has changes, mirroring the drop
                // in PreApplyChanges.
                syncProvider.ExecuteOnDbClient((DbClient dbClient, ModelEntityBase syncEntity) =>
                {
                    dbClient.CreateCyclicRelationForeignKeyConstraints(syncEntity as ModelEntity);
                });
            }
        }

        public Microsoft.Synchronization.IChangeDataRetriever GetDataRetriever()
        {
            throw new NotImplementedException();
        }

        public ulong GetNextTickCount()
        {
            // Tick counts for new local versions come from the data context's current database
            // version.
            return this.dataContext.DbClient.GetCurrentVersion();
        }

        public void SaveChangeWithChangeUnits(Microsoft.Synchronization.ItemChange change, Microsoft.Synchronization.SaveChangeWithChangeUnitsContext context)
        {
            throw new NotImplementedException();
        }

        public void SaveConflict(Microsoft.Synchronization.ItemChange conflictingChange, object conflictingChangeData, Microsoft.Synchronization.SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Called by the framework once a change is to be applied; context.ChangeData holds the
        /// object loaded by the source's retriever.
        /// </summary>
        public void SaveItemChange(Microsoft.Synchronization.SaveChangeAction saveChangeAction, Microsoft.Synchronization.ItemChange change, Microsoft.Synchronization.SaveChangeContext context)
        {
            ModelEntityBase entityElement = null;
            var entityobj = (EntityObject)context.ChangeData;

            // fetch entityObject from metadata if it did not exist locally
            if (entityobj == null)
            {
                // When no object data arrives, the entity is found in this side's model by the
                // entity uuid encoded in the item id; First throws if the model lacks that entity.
                var syncModel = (this.partnerType == PartnerType.Client) ? this.syncSession.ClientModel : this.syncSession.ServerModel;
                entityElement = syncModel.Entities.Where(e => e.ElementGuid == DaldaViaSyncId.GetEntityUuid(change.ItemId)).First();
            }
            else
            {
                entityElement = entityobj.Entity;
            }

            // remember that this entity object has been modified (remember sync anchor)
            switch (this.partnerType)
            {
                case PartnerType.Client:
                    // Each list stays free of duplicates, so every touched entity appears once;
                    // the client side records received anchors and the server side records sent
                    // anchors.
                    if (!this.syncSession.LastReceivedAnchorList.Contains(entityElement.ElementGuid))
                    {
                        this.syncSession.LastReceivedAnchorList.Add(entityElement.ElementGuid);
                    }
                    break;

                case PartnerType.Server:
                    if (!this.syncSession.LastSentAnchorQueue.Contains(entityElement.ElementGuid))
                    {
                        this.syncSession.LastSentAnchorQueue.Add(entityElement.ElementGuid);
                    }
                    break;
            }

            switch (saveChangeAction)
            {
                case Microsoft.Synchronization.SaveChangeAction.Create:
                    // Create dereferences entityobj, so a create change must carry object data.
                    entityobj.MarkAsNew();
                    this.dataContext.SaveObjectInternal(entityobj, this.SyncPartnerReplicaId);
                    // Blobs are queued after the row is saved; ScheduleBlobs throws unless the
                    // client context uses SQL Compact.
                    ScheduleBlobs(entityobj);

                    break;

                case Microsoft.Synchronization.SaveChangeAction.UpdateVersionAndData:

                    // if the entityObject was missing locally, insert it with old UUId
                    if (this.syncSession.MissingObjectUuids.Contains(DaldaViaSyncId.Create(entityobj.Entity.ElementGuid, entityobj.ObjectUuid)))
                    {
                        // An item marked missing by TryGetDestinationVersion has no local row, so
                        // its update is saved as an insert that keeps the source's object uuid;
                        // the lookup id is rebuilt from the entity and object uuids, matching the
                        // id under which the item was recorded.
                        entityobj.MarkAsNew();
                        this.dataContext.SaveObjectInternal(entityobj, this.SyncPartnerReplicaId);
                    }
                    else
                    {
                        entityobj.MarkAsChanged();
                        this.dataContext.SaveObjectInternal(entityobj, this.SyncPartnerReplicaId); 
                    }

                    ScheduleBlobs(entityobj);
                    break;

                case Microsoft.Synchronization.SaveChangeAction.DeleteAndStoreTombstone:
                    // Deletes are not executed here; they are collected in the session under the
                    // entity and object uuids taken from the item id.
                    this.syncSession.ObjectDeleteList.Add(new EntityObjectIdentification() { ObjectUuid = DaldaViaSyncId.GetObjectUuid(change.ItemId), EntityUuid = DaldaViaSyncId.GetEntityUuid(change.ItemId) });
                    break;

                case Microsoft.Synchronization.SaveChangeAction.UpdateVersionOnly:
                    // Only version metadata changed, so no row is written.
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        public void StoreKnowledgeForScope(Microsoft.Synchronization.SyncKnowledge knowledge, Microsoft.Synchronization.ForgottenKnowledge forgottenKnowledge)
        {
        }

        public bool TryGetDestinationVersion(Microsoft.Synchronization.ItemChange sourceChange, out Microsoft.Synchronization.ItemChange destinationVersion)
        {
            // don't try to synchronize grounded changes prior to sync session start (avoid race condition missing objects)
            if (this.syncSession.IsInitialSync && (sourceChange.CreationVersion.TickCount > this.syncSession.CurrentSyncEntity.LastReceivedAnchor))
            {
                // For example, with LastReceivedAnchor 500 on an initial sync, a change created at
                // tick 501 takes this branch and no destination version is reported.
                destinationVersion = null;
                return false;
            }

            var syncModel = (this.partnerType == PartnerType.Client) ? this.syncSession.ClientModel : this.syncSession.ServerModel;
            var entityUuid = DaldaViaSyncId.GetEntityUuid(sourceChange.ItemId);
            var entityElement = syncModel.Entities.Where(e => e.ElementGuid == entityUuid).FirstOrDefault();
            if (entityElement == null)
            {
                // A change for an entity that is absent from this side's model stops the batch
                // with an exception.
                throw new InvalidOperationException($"Could not find model entity with id {entityUuid}.");
            }
            var objectUuid = DaldaViaSyncId.GetObjectUuid(sourceChange.ItemId);
            // Live rows are checked first, then tombstones through GetVersionInfoOfDead.
            var itemInfo = this.dataContext.DbClient.GetVersionInfo(entityElement, objectUuid);
            if (itemInfo == null)
            {
                var itemInfoDeleted = this.dataContext.DbClient.GetVersionInfoOfDead(entityElement, objectUuid);
                if (itemInfoDeleted == null)
                {
                    // item was logically deleted (or does not exist for the given sync user account) , but it is not present in tombstone anymore (does not exist)
                    if (sourceChange.CreationVersion.TickCount <= this.syncSession.CurrentSyncEntity.LastReceivedAnchor)
                    {
                        // mark item as missing, because sync client has item with following creation version ...
                        this.syncSession.MissingObjectUuids.Add(sourceChange.ItemId);
                        // With LastReceivedAnchor 500, a change created at tick 480 that has
                        // neither a row nor a tombstone here is recorded as missing, while one
                        // created at tick 520 returns false below.
                        Common.Logger.Write(Common.LogLevel.Debug, "TryGetDestinationVersion: missing item: {0} {1} {2} {3}", entityElement.ElementGuid, objectUuid, this.ReplicaId, this.dataContext.DataContextType);
                        // SaveItemChange later finds this item in the session's missing list and
                        // inserts it instead of updating it.
                        destinationVersion = new Microsoft.Synchronization.ItemChange(IdFormats, new Microsoft.Synchronization.SyncId(this.ReplicaId), sourceChange.ItemId, Microsoft.Synchronization.ChangeKind.UpdateOrInsert, new Microsoft.Synchronization.SyncVersion(0, 0), new Microsoft.Synchronization.SyncVersion(0, 0));
                        // ... thus set the item creation version to the minimum version to make sure, that the item is propagated transitively to the next client. (otherwise items might be considered as deleted in the client to client sync). 
                        return true;
                    }
                    else
                    {
                        destinationVersion = null;
                        return false;
                    }
                }
                // A tombstone yields a Deleted destination version with the tombstone's tick
                // counts, under replica key 0, which Sync Framework uses for the local replica.
                destinationVersion = new Microsoft.Synchronization.ItemChange(IdFormats, new Microsoft.Synchronization.SyncId(this.ReplicaId), sourceChange.ItemId, Microsoft.Synchronization.ChangeKind.Deleted, new Microsoft.Synchronization.SyncVersion(0, itemInfoDeleted.CreationVersion), new Microsoft.Synchronization.SyncVersion(0, itemInfoDeleted.LastUpdateVersion));
                return true;
            }
            else
            {
                // A live row reports its stored creation and last-update ticks, which the
                // framework compares with the source version under the SourceWins policy.
                destinationVersion = new Microsoft.Synchronization.ItemChange(IdFormats, new Microsoft.Synchronization.SyncId(this.ReplicaId), sourceChange.ItemId, Microsoft.Synchronization.ChangeKind.UpdateOrInsert, new Microsoft.Synchronization.SyncVersion(0, itemInfo.CreationVersion), new Microsoft.Synchronization.SyncVersion(0, itemInfo.LastUpdateVersion));
                return true;
            }
        }

        private void ScheduleBlobs(EntityObject eo)
        {
            // Blobs are always queued in the client database, whichever side is being saved; the
            // flag is true when this applier writes into the client.
            var client = syncSession.ClientDataContext.DbClient as SqlCompactDbClient;
            if (client != null)
            {
                client.AddBlobsToFetchQueue(eo, this.partnerType == PartnerType.Client);
            }
            else
            {
                // Any other kind of client is logged as a warning and fails the save.
                var error = "Client data context is no SQL Compact client; therefore cannot add blobs to fetch queue";
                Common.Logger.Write(Common.LogLevel.Warn, error);
                throw new InvalidOperationException(error);
            }
        }
    }
}
