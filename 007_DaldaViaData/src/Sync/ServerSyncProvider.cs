using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Synchronization;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Common;
using System.Data;


namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Implements the sync logic for tenant data synchronization.
    /// Application logic can't be used to access <see cref="DataContext"/> instances managed by
    /// this class.
    /// </summary>
    internal sealed class ServerSyncProvider : SyncProviderBase
    {
        public ServerSyncProvider(SyncSession session)
            : base(session)
        {
            // The server version caps every change read below. Changes after the session started
            // wait for the next sync.
            this.ReplicaId = session.ServerReplicaId;
            CurrentVersion = session.ServerVersion;
        }


        protected override void BeginSyncBatch(Guid entityUuid, SyncKnowledge knowledge)
        {
            // An empty replica id would produce knowledge without an owner.
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }

            // entityUuid == Guid.Empty is for initializing the global knowledge
            if (entityUuid != Guid.Empty)
            {
                // Adds knowledge of everything up to the client's last sent anchor, so those
                // client changes are not sent back.
                SyncKnowledge partial = new SyncKnowledge(
                    this.IdFormats,
                    new SyncId(SyncSession.ClientReplicaId),
                    this.SyncSession.ClientDataContext.DbClient.GetLastSentAnchor(entityUuid));

                knowledge.Combine(partial);
            }
        }


        protected override void BeginModelSyncBatch(SyncKnowledge knowledge)
        {
            if (this.ReplicaId == Guid.Empty)
            {
                throw new InvalidOperationException("ReplicaId must set to be able to build knowledge!");
            }

            SyncKnowledge partial = new SyncKnowledge(
                this.IdFormats,
                new SyncId(SyncSession.ClientReplicaId),
                this.SyncSession.ModelLastSentAnchor);

            knowledge.Combine(partial);
        }


        protected override IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            // The window runs from the last received anchor + 1 to the server version, both
            // inclusive as byte arrays. For example, anchor 100 and version 250 read versions
            // 101-250.
            return ReadDataChanges(
                this.SyncSession.ServerDataContext,
                entity.Name,
                BitConverter.GetBytes(this.SyncSession.CurrentSyncEntity.LastReceivedAnchor + 1),
                BitConverter.GetBytes(this.SyncSession.ServerVersion),
                syncPartnerReplicaId);
        }


        protected override IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId)
        {
            return ReadModelChanges(
                this.SyncSession.ModelLastReceivedAnchor + 1,
                this.SyncSession.ServerVersion,
                syncPartnerReplicaId);
        }


        protected override IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity)
        {
            return ReadDataDeletes(
                this.SyncSession.ServerDataContext,
                entity.Name,
                BitConverter.GetBytes(this.SyncSession.CurrentSyncEntity.LastReceivedAnchor + 1),
                BitConverter.GetBytes(this.SyncSession.ServerVersion),
                syncPartnerReplicaId);
        }


        protected override IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId)
        {
            return ReadModelDeletes(
                this.SyncSession.ServerDataContext,
                BitConverter.GetBytes(this.SyncSession.ModelLastReceivedAnchor + 1),
                BitConverter.GetBytes(this.SyncSession.ServerVersion),
                syncPartnerReplicaId);
        }


        protected override void ProcessDataChangeBatch(
            ConflictResolutionPolicy resolutionPolicy,
            ChangeBatch sourceChanges,
            IChangeDataRetriever changeDataRetriever,
            SyncKnowledge knowledge,
            SyncCallbacks syncCallbacks)
        {
            NotifyingChangeApplier changeApplier = new NotifyingChangeApplier(this.IdFormats);
            EntityObjectChangeApplier entityChangeApplier = new EntityObjectChangeApplier(this.SyncSession, PartnerType.Server, SyncSession.ServerDataContext, this.IdFormats);

            // Local versions must be computed before PreApplyChanges and outside the applier,
            // because they are passed to ApplyChanges in place of TryGetDestinationVersion.
            IEnumerable<ItemChange> localVersions = GetLocalVersions(sourceChanges);

            EntityObjectChangeDataRetriever edc = (EntityObjectChangeDataRetriever)changeDataRetriever;
            // Constraint handling wraps ApplyChanges. PostApplyChanges runs even if ApplyChanges
            // throws, so the keys are restored.
            entityChangeApplier.PreApplyChanges(this, edc.IsFirstBatch, edc.IsLastBatch, edc.EntityHasChanges, this.SyncSession.CurrentSyncStep);
            try
            {
                changeApplier.ApplyChanges(
                    resolutionPolicy,
                    sourceChanges,
                    changeDataRetriever,
                    localVersions,
                    knowledge,
                    new ForgottenKnowledge(),
                    entityChangeApplier,
                    null,
                    syncCallbacks);
            }
            finally
            {
                entityChangeApplier.PostApplyChanges(this, edc.IsFirstBatch, edc.IsLastBatch, edc.EntityHasChanges, this.SyncSession.CurrentSyncStep);
            }
        }


        protected override void ProcessModelChangeBatch(
            ConflictResolutionPolicy resolutionPolicy,
            ChangeBatch sourceChanges,
            object changeDataRetriever,
            SyncKnowledge knowledge)
        {
            SyncIdFormatGroup idFormats = CreateSyncIdFormatGroup();

            SyncCallbacks syncCallbacks = new SyncCallbacks();

            NotifyingChangeApplier changeApplier = new NotifyingChangeApplier(idFormats);

            changeApplier.ApplyChanges(
                resolutionPolicy,
                sourceChanges,
                new ModelElementChangeDataRetriever(idFormats, ((ModelElementChangeDataRetriever)changeDataRetriever).Changes.Values, this.SyncSession.ServerDataContext.Model),
                knowledge,
                new ForgottenKnowledge(),
                new ModelElementChangeApplier(this.SyncSession, PartnerType.Server, idFormats),
                null,
                syncCallbacks);
        }


        protected override Model GetModel()
        {
            return this.SyncSession.ServerModel;
        }


        /// <summary>
        /// For DaldaVia, the concept of a local version is as follow:
        /// When the change action is UPDATE and the following conditions are met
        ///      the object is treated as missing and will be created:
        ///         - local data does not contain the object uuid
        ///         - the creation timestamp/version (sync anchor) of the change is smaller than or equal to the last sent anchor
        ///       
        /// When an entry in the tombstone table with the same objectuuid exists the local version
        ///      is reported as deleted. Otherwise we would receive the tombstone objects more than once.
        /// 
        /// </summary>
        private IEnumerable<ItemChange> GetLocalVersions(ChangeBatch sourceChanges)
        {
            // Builds one local version per source change, in source order, with two set-based
            // queries instead of one lookup per item. An empty batch returns an empty list.
            List<ItemChange> response = new List<ItemChange>(sourceChanges.Count());

            if (!sourceChanges.IsEmpty)
            {
                SyncId replicaId = new SyncId(this.ReplicaId);
                // A DataTable is passed as the @SourceObjectUuid list parameter. Only object uuids
                // go in, so all changes must belong to one entity.
                DataTable ids = new DataTable("DataSource");
                ids.Columns.Add("ElementUuid", typeof(Guid));
                foreach (ItemChange source in sourceChanges)
                {
                    ids.Rows.Add(DaldaViaSyncId.GetObjectUuid(source.ItemId));
                }

                // Changes of all sync consumers are handled within the same batch, therefore we have to use the entity uuid of the first one
                ModelEntityBase entity = this.SyncSession.ServerModel.Entities.Where(e => e.ElementGuid == DaldaViaSyncId.GetEntityUuid(sourceChanges.First().ItemId)).First();
                string queryForLocalVersion = this.SyncSession.SyncQueryDefinition.DefaultQueryForLocalVersion;
                // A table-specific local version query overrides the default. The query is a
                // format string whose {0} is the entity name.
                IEnumerable<SyncTable> targetTables = this.SyncSession.SyncQueryDefinition.SyncTableDefinitions.Where(d => String.Equals(d.EntityName, entity.Name));
                if (targetTables.Count() != 0)
                {
                    queryForLocalVersion = targetTables.First().QueryForLocalVersion;
                }

                // A server without table-valued parameters (a SQL Server Compact file) takes the ids as a list in the
                // query text, as ModelAction does.
                string sourceObjectUuids = "@SourceObjectUuid";
                if (!this.SyncSession.ServerDataContext.DbClient.SupportsTableValuedParameters)
                {
                    sourceObjectUuids = string.Format("({0})", string.Join(",", ids.Rows.Cast<DataRow>().Select(r => "{" + r[0] + "}")));
                    ids = null;
                }

                QueryParameter[] parameter = new QueryParameter[]
                    {
                        new QueryParameter("@SourceObjectUuid", ids),
                        new QueryParameter("@UserAccountUuid", this.SyncSession.CurrentUserAccountUuid)
                    };

                // At first let's see which of the sourceChanges are really available in server
                ICollection<EntityObject> eos = this.SyncSession.ServerDataContext.DbClient.Select(
                    String.Format(CultureInfo.InvariantCulture, queryForLocalVersion, entity.Name).Replace("@SourceObjectUuid", sourceObjectUuids),
                    this.SyncSession.ServerDataContext.Model,
                    new SelectSettings { BlobHandling = BlobHandling.DoNotReadBlobs },
                    parameter);

                ICollection<EntityObject> dead_eos = this.SyncSession.ServerDataContext.Select(
                    String.Format(CultureInfo.InvariantCulture, "From X In DeadOf({0}) Where X.SYS_DeadUuid In {1} Select X With ( VersionInfoOnly )", entity.Name, sourceObjectUuids),
                    new QueryParameter[] { new QueryParameter("@SourceObjectUuid", ids) });


                foreach (ItemChange srcItem in sourceChanges)
                {
                    IEnumerable<EntityObject> loop = from eo in eos
                                                     where eo.ObjectUuid == DaldaViaSyncId.GetObjectUuid(srcItem.ItemId)
                                                     select eo;

                    // A live row takes priority over any tombstone with the same uuid.
                    if (loop.Count() > 0)
                    {
                        // should never be more than 1
                        EntityObject foundLocal = loop.First();
                        response.Add(new ItemChange(
                            this.IdFormats,
                            replicaId,
                            DaldaViaSyncId.Create(foundLocal.Entity.ElementGuid, foundLocal.ObjectUuid),
                            ChangeKind.Update,
                            new SyncVersion(0, foundLocal.CreationVersion),
                            new SyncVersion(0, foundLocal.LastUpdateVersion)));
                    }
                    else
                    {
                        // should only be one or no entry
                        // NOTE: dead items are returned, when they were created after sync anchor 
                        //       (creation of item was replicated), but wihtout a todo-entry 
                        //       (problems of SYS_SyncTrigger_Delete implementation)
                        IEnumerable<EntityObject> loop_dead = from eo in dead_eos
                                                              where (Guid)eo.GetMember("SYS_DeadUuid") == DaldaViaSyncId.GetObjectUuid(srcItem.ItemId)
                                                              select eo;

                        // A tombstone is reported as deleted with its own versions, so the delete
                        // is not received again.
                        if (loop_dead.Any())
                        {
                            EntityObject foundTombstone = loop_dead.First();

                            response.Add(new ItemChange(
                                this.IdFormats,
                                replicaId,
                                DaldaViaSyncId.Create(entity.ElementGuid, (Guid)foundTombstone.GetMember("SYS_DeadUuid")),
                                ChangeKind.Deleted,
                                new SyncVersion(0, foundTombstone.CreationVersion),
                                new SyncVersion(0, foundTombstone.LastUpdateVersion)));
                        }
                        else
                        {
                            // Compared with LastSentAnchor here, while TryGetDestinationVersion
                            // uses LastReceivedAnchor. Version 0/0 makes the source change win and
                            // forces an insert in SaveItemChange.
                            if (srcItem.CreationVersion.TickCount <= this.SyncSession.CurrentSyncEntity.LastSentAnchor)
                            {
                                this.SyncSession.MissingObjectUuids.Add(srcItem.ItemId);
                                Logger.Write(LogLevel.Warn, "GetLocalVersions: missing item: {0} {1} {2}", entity.ElementGuid, DaldaViaSyncId.GetObjectUuid(srcItem.ItemId), this.ReplicaId);
                                response.Add(new ItemChange(
                                    this.IdFormats,
                                    replicaId,
                                    srcItem.ItemId,
                                    ChangeKind.Update,
                                    new SyncVersion(0, 0),
                                    new SyncVersion(0, 0)));
                            }
                            else
                            {
                                // the object was created AND deleted after 'lastanchor'
                                // NOTE: we must NOT return an empty item change set; the item is reported
                                //       as unknown to this replica instead
                                response.Add(new ItemChange(
                                    this.IdFormats,
                                    replicaId,
                                    srcItem.ItemId,
                                    ChangeKind.UnknownItem,
                                    SyncVersion.UnknownVersion,
                                    SyncVersion.UnknownVersion));
                            }
                        }
                    }
                }

            }
            return response;
        }
    }
}
