/*
 * Serves as the target that Sync Framework's NotifyingChangeApplier calls back into while it
 * applies one batch of entity object changes to one side of a SyncSession. partnerType decides
 * which replica is local and which is the partner. TryGetDestinationVersion reports the local
 * version of each incoming item, and SaveItemChange then writes accepted creates and updates
 * through the DataContext and collects deletes. PreApplyChanges and PostApplyChanges must wrap
 * ApplyChanges, so cyclic-relation foreign keys are dropped before an entity's first batch and
 * rebuilt after its last. Both save and version lookup share the session's MissingObjectUuids:
 * items flagged there as missing are later inserted instead of updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Synchronization;
using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;


namespace DaldaVia.Data.Sync
{
    internal sealed class EntityObjectChangeApplier : INotifyingChangeApplierTarget
    {
        private SyncIdFormatGroup syncIdFormatGroup;
        private DataContext dataContext;
        private SyncSession syncSession;
        private PartnerType partnerType;
        private HashSet<Guid> targetEntities = new HashSet<Guid>();


        /// <summary>
        /// partnerType Client makes the client replica and ClientModel the local side; any other
        /// value makes the server side local.
        /// </summary>
        public EntityObjectChangeApplier(SyncSession syncSession, PartnerType partnerType, DataContext context, SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;
            this.dataContext = context;
            this.syncIdFormatGroup = syncIdFormatGroup;
        }


        public SyncIdFormatGroup IdFormats
        {
            get
            {
                return this.syncIdFormatGroup;
            }
        }


        /// <summary>
        /// Opposite of ReplicaId. SaveItemChange passes it to SaveObjectInternal as the replica
        /// that the saved change came from.
        /// </summary>
        public Guid SyncPartnerReplicaId
        {
            get
            {
                if (this.partnerType == PartnerType.Client)
                {
                    return this.syncSession.ServerReplicaId;
                }
                else
                {
                    return this.syncSession.ClientReplicaId;
                }
            }
        }


        public Guid ReplicaId
        {
            get
            {
                if (this.partnerType == PartnerType.Client)
                {
                    return this.syncSession.ClientReplicaId;
                }
                else
                {
                    return this.syncSession.ServerReplicaId;
                }
            }
        }


        /// <summary>
        /// Runs once per batch but acts only on the first batch of an entity that has changes, and
        /// never in the DataDelete step. PostApplyChanges uses the mirror test on the last batch,
        /// so the dropped constraints are rebuilt exactly once. ServerSyncProvider calls
        /// PostApplyChanges in a finally block, so they are rebuilt even after a failed apply.
        /// </summary>
        public void PreApplyChanges(SyncProviderBase syncProvider, bool isFirstBatch, bool isLastBatch, bool entityHasChanges, SyncStep syncStep)
        {
            if (isFirstBatch && entityHasChanges && (syncStep != SyncStep.DataDelete))
            {
                syncProvider.ExecuteOnDbClient((DbClient dbClient, ModelEntityBase syncEntity) =>
                {
                    dbClient.DropCyclicRelationForeignKeyConstraints(syncEntity as ModelEntity);
                });
            }
        }


        public void PostApplyChanges(SyncProviderBase syncProvider, bool isFirstBatch, bool isLastBatch, bool entityHasChanges, SyncStep syncStep)
        {
            if (isLastBatch && entityHasChanges && (syncStep != SyncStep.DataDelete))
            {
                syncProvider.ExecuteOnDbClient((DbClient dbClient, ModelEntityBase syncEntity) =>
                {
                    dbClient.CreateCyclicRelationForeignKeyConstraints(syncEntity as ModelEntity);
                });
            }
        }


        public IChangeDataRetriever GetDataRetriever()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// New local tick counts come from the database's current version, not from a counter kept
        /// here.
        /// </summary>
        public ulong GetNextTickCount()
        {
            return this.dataContext.DbClient.GetCurrentVersion();
        }


        public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context)
        {
            throw new NotImplementedException();
        }


        public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Change data can be null, for example for a delete. The entity is then found by the
        /// entity uuid in the item id within the local side's model, and First throws if no entity
        /// matches.
        /// </summary>
        public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
        {
            ModelEntityBase entity = null;
            EntityObject eo = (EntityObject)context.ChangeData;

            if (eo != null)
            {
                entity = eo.Entity;
            }
            else
            {
                entity = ((this.partnerType == PartnerType.Client ? this.syncSession.ClientModel : this.syncSession.ServerModel)).Entities.Where(e => e.ElementGuid == DaldaViaSyncId.GetEntityUuid(change.ItemId)).First();
            }

            // Records each touched entity once per session, in LastReceivedAnchorList on the
            // client side and LastSentAnchorQueue on the server side.
            switch (this.partnerType)
            {
                case PartnerType.Client:
                    if (!this.syncSession.LastReceivedAnchorList.Contains(entity.ElementGuid))
                    {
                        this.syncSession.LastReceivedAnchorList.Add(entity.ElementGuid);
                    }
                    break;
                case PartnerType.Server:
                    if (!this.syncSession.LastSentAnchorQueue.Contains(entity.ElementGuid))
                    {
                        this.syncSession.LastSentAnchorQueue.Add(entity.ElementGuid);
                    }
                    break;
            }

            switch (saveChangeAction)
            {
                // A create is stored as a new row with the partner replica as origin. Its blobs
                // are then queued through the client data context.
                case SaveChangeAction.Create:
                    eo.MarkAsNew(true);
                    this.dataContext.SaveObjectInternal(eo, this.SyncPartnerReplicaId, true);
                    ScheduleBlobs(eo);
                    break;
                case SaveChangeAction.UpdateVersionAndData:
                    // An item that TryGetDestinationVersion or GetLocalVersions reported as a
                    // zero-version update, although no local row exists, is inserted rather than
                    // updated. The key is rebuilt with DaldaViaSyncId.Create so it matches the
                    // stored ItemId byte for byte.
                    if (this.syncSession.MissingObjectUuids.Contains(DaldaViaSyncId.Create(eo.Entity.ElementGuid, eo.ObjectUuid)))
                    {
                        eo.MarkAsNew(true);
                        this.dataContext.SaveObjectInternal(eo, this.SyncPartnerReplicaId, true);
                    }
                    else
                    {
                        eo.MarkAsChanged(true);
                        this.dataContext.SaveObjectInternal(eo, this.SyncPartnerReplicaId, true);
                    }
                    ScheduleBlobs(eo);
                    break;
                case SaveChangeAction.DeleteAndStoreTombstone:
                    // Deletes are not executed here. The 32-byte item id is split back into object
                    // uuid (bytes 16 to 31) and entity uuid (bytes 0 to 15), and the pair is
                    // queued in ObjectDeleteList.
                    this.syncSession.ObjectDeleteList.Add(new EntityObjectIdentification() { ObjectUuid = DaldaViaSyncId.GetObjectUuid(change.ItemId), EntityUuid = DaldaViaSyncId.GetEntityUuid(change.ItemId) });
                    break;
                default:
                    throw new NotImplementedException();
                // The item's knowledge advances without any write to the data tables.
                case SaveChangeAction.UpdateVersionOnly:
                    // do nothing
                    break;
            }
        }


        public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge)
        {
        }


        /// <summary>
        /// Returning false tells the applier there is no local version. Example: during the initial
        /// sync with LastReceivedAnchor 100, an item created at tick 150 returns false at once,
        /// while one created at tick 80 goes on to the database lookup.
        /// </summary>
        public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
        {
            if (this.syncSession.IsInitialSync && (sourceChange.CreationVersion.TickCount > this.syncSession.CurrentSyncEntity.LastReceivedAnchor))
            {
                destinationVersion = null;
                return false;
            }

            Model model = ((this.partnerType == PartnerType.Client ? this.syncSession.ClientModel : this.syncSession.ServerModel));

            Guid id = DaldaViaSyncId.GetEntityUuid(sourceChange.ItemId);
            ModelEntityBase entity = (from e in model.Entities where e.ElementGuid == id select e).FirstOrDefault();

            // The entity uuid is the first 16 bytes of the item id. It must name an entity in the
            // local model, or the whole batch fails here.
            if (entity == null)
            {
                throw new InvalidOperationException(String.Format("Could not find model entity with id {0}.", id));
            }

            Guid objectUuid = DaldaViaSyncId.GetObjectUuid(sourceChange.ItemId);
            EntityObjectVersionInfo vi = this.dataContext.DbClient.GetVersionInfo(entity, objectUuid);
            // No live row exists, so the tombstone table is checked before the item is judged
            // missing or new.
            if (vi == null)
            {
                EntityObjectVersionInfo vi_dead = this.dataContext.DbClient.GetVersionInfoOfDead(entity, objectUuid);

                if (vi_dead == null)
                {
                    // Created at or before the anchor but found neither live nor dead: the item
                    // should exist locally. Example: anchor 100, creation tick 80 adds it to
                    // MissingObjectUuids and reports an update with versions (0,0), so the change
                    // is applied and SaveItemChange inserts it.
                    if (sourceChange.CreationVersion.TickCount <= this.syncSession.CurrentSyncEntity.LastReceivedAnchor)
                    {
                        this.syncSession.MissingObjectUuids.Add(sourceChange.ItemId);
                        Logger.Write(LogLevel.Warn, "TryGetDestinationVersion: missing item: {0} {1} {2} {3}", entity.ElementGuid, objectUuid, this.ReplicaId, this.dataContext.DataContextType);
                        destinationVersion = new ItemChange(this.IdFormats, new SyncId(this.ReplicaId), sourceChange.ItemId, ChangeKind.Update, new SyncVersion(0, 0), new SyncVersion(0, 0));
                        return true;
                    }
                    else
                    {
                        // Created after the anchor and unknown locally, so the item is reported as
                        // having no local version.
                        destinationVersion = null;
                        return false;
                    }
                }
                else
                {
                    // The object was deleted:
                    // It does not make any difference if we have a change of type "create" or "update" of the object in the sync queue.
                    // Version info, which we have to store, should be equal to version/timestamp info of dead object
                    //
                    // NOTE: Because we can have 'todo' items of 'dead' objects, we must always send the version information of
                    //       the dead object in order to propagate the delete operation.

                    destinationVersion = new ItemChange(
                        this.IdFormats,
                        new SyncId(this.ReplicaId),
                        sourceChange.ItemId,
                        ChangeKind.Deleted,
                        new SyncVersion(0, vi_dead.CreationVersion),
                        new SyncVersion(0, vi_dead.LastUpdateVersion));
                    return true;
                }
            }
            else
            {
                // The object exists:
                // Return an object with the version retrieved from the local system
                destinationVersion = new ItemChange(
                    this.IdFormats,
                    new SyncId(this.ReplicaId),
                    sourceChange.ItemId,
                    ChangeKind.Update,
                    new SyncVersion(0, vi.CreationVersion),
                    new SyncVersion(0, vi.LastUpdateVersion));
                // A live row reports its stored creation and update versions as an update, with
                // replica key 0.
                return true;
            }
        }

        /// <summary>
        /// Always queues through the client data context, even when this applier writes to the
        /// server side. The second argument is true only for the client partner type, and any other
        /// DbClient type raises InvalidOperationException.
        /// </summary>
        private void ScheduleBlobs(EntityObject eo)
        {
            SqlCompactDbClient ce = this.syncSession.ClientDataContext.DbClient as SqlCompactDbClient;
            if (ce != null)
            {
                ce.AddBlobsToFetchQueue(eo, this.partnerType == PartnerType.Client);
            }
            else
            {
                string msg = "Client data context is no SQL Compact client; therefore cannot add blobs to fetch queue";
                Logger.Write(LogLevel.Debug, msg);
                throw new InvalidOperationException(msg);
            }
        }
    }
}
