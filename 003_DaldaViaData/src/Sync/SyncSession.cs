/*
 * Tracks one sync run between a client and a server data context as a step machine driven by
 * StartNextBatch: Init, then ModelSync, then DataUpdate over every synced entity, then DataDelete
 * over the same entities in reverse, then Done. Create reads both replicas' ids and versions,
 * loads both models and the anchors of the model itself, and builds the change queries; the sync
 * providers then call StartNextBatch at each batch boundary. Between steps the session holds a
 * cursor into SyncEntities, and rows to delete are gathered in ObjectDeleteList during the run and
 * only removed in the final DataDelete batch, inside the transaction begun at Init.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using Microsoft.Synchronization;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Contains information on the current sync session.
    /// </summary>
    internal sealed class SyncSession
    {
        /// <summary>
        /// Private so that instances come only from Create, which sets every list and the version
        /// data before use.
        /// </summary>
        private SyncSession()
        {
        }

        public static SyncSession Create(DataContext clientContext, DataContext serverContext, SyncContent syncContent, bool useTransactions, bool isInitialSync)
        {
            var session = new SyncSession();

            // Blob garbage collection cleanup is switched off on both data contexts before any
            // other sync work is done.
            clientContext.DbClient.CleanupBlobGarbageCollection = false;
            serverContext.DbClient.CleanupBlobGarbageCollection = false;
            // All four lists start empty, so later Add, Clear and Distinct calls never meet null.
            session.MissingObjectUuids = new List<SyncId>();
            session.ObjectDeleteList = new List<EntityObjectIdentification>();
            session.LastReceivedAnchorList = new List<Guid>();
            session.LastSentAnchorQueue = new List<Guid>();
            session.UseTransactions = useTransactions;
            session.IsInitialSync = isInitialSync;

            session.ClientDataContext = clientContext;
            session.SyncContent = syncContent;
            session.ServerDataContext = serverContext;

            TenantDatabaseVersion serverMetaData = session.ServerDataContext.DbClient.GetSyncConfig();
            session.ServerReplicaId = serverMetaData.ReplicaId;
            // A server without a current version counts as version 0, while the client's version
            // is read with .Value, so a client config lacking one makes Create throw
            // InvalidOperationException.
            session.ServerVersion = serverMetaData.CurrentVersion ?? 0;
            TenantDatabaseVersion clientMetaData = clientContext.DbClient.GetSyncConfig();
            session.ClientVersion = clientMetaData.CurrentVersion.Value;
            session.ClientReplicaId = clientMetaData.ReplicaId;

            // Models must be loaded before the lookup below, which queries the client context.
            session.RefreshModels();

            // The model as a whole is tracked under the uuid of the SYS_Entity entity, so its
            // anchors are read with the same DbClient calls that CalculateSyncOrder uses for each
            // synced entity.
            var systemModelEntityGuid = (Guid)((DynamicObject)session.ClientDataContext.SelectSingle("From E In Entity Where E.EntityName = 'SYS_Entity' Select New With { E.EntityUuid }")).GetMember("EntityUuid");
            session.ModelLastReceivedAnchor = session.ClientDataContext.DbClient.GetLastReceivedAnchor(systemModelEntityGuid);
            session.ModelLastSentAnchor = session.ClientDataContext.DbClient.GetLastSentAnchor(systemModelEntityGuid);

            // Defines all properties for sync to work
            session.ResetBatchState();

            // By default when created, the session assumes that the system table
            // chunk is intended to be sync'ed
            session.CurrentUserAccountUuid = Guid.Empty;

            using (Stream syncQueryDefinitionStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DaldaVia.Data.Sync.SyncQueryDefinition.xaml"))
            {
                // The default queries take the entity name in {0}; the three system tables
                // override both queries so that only rows whose device or account matches the
                // @UserAccountUuid parameter are selected. HasChanged is given the timestamp
                // window and the partner replica id as parameters.
                session.SyncQueryDefinition = new SyncQueryDefinition()
                {
                    DefaultQueryForChanges = "From C In {0} Where HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C",
                    DefaultQueryForLocalVersion = "From X In {0} Where X.{0}Uuid In @SourceObjectUuid Select X With ( VersionInfoOnly )",
                    SyncTableDefinitions = new List<SyncTable>()
                    {
                        new SyncTable()
                        {
                            // The entity names carry the SYS_ prefix while the queries use the
                            // bare name after From, so SYS_Chunk is matched by From C In Chunk.
                            EntityName = "SYS_Chunk", 
                            IsSystemEntity = true,
                            QueryForChanges = "From C In Chunk Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid And HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C", 
                            QueryForLocalVersion = "From X In Chunk Where X.Device.UserAccount.UserAccountUuid = @UserAccountUuid And X.ChunkUuid In @SourceObjectUuid Select X With ( VersionInfoOnly )" 
                        },
                        new SyncTable()
                        {
                            EntityName = "SYS_Device", 
                            IsSystemEntity = true,
                            QueryForChanges = "From C In Device Where C.UserAccount.UserAccountUuid = @UserAccountUuid And HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C", 
                            QueryForLocalVersion = "From X In Device Where X.UserAccount.UserAccountUuid = @UserAccountUuid And X.DeviceUuid In @SourceObjectUuid Select X With ( VersionInfoOnly )" 
                        },
                        new SyncTable()
                        {
                            EntityName = "SYS_SignalLineage", 
                            IsSystemEntity = true,
                            QueryForChanges = "From C In SignalLineage Where C.Device.UserAccount.UserAccountUuid = @UserAccountUuid And HasChanged(C, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select C", 
                            QueryForLocalVersion = "From X In SignalLineage Where X.Device.UserAccount.UserAccountUuid = @UserAccountUuid And X.SignalLineageUuid In @SourceObjectUuid Select X With ( VersionInfoOnly )" 
                        },
                    },
                };
            }

            return session;
        }

        /// <summary>
        /// The content to sync.
        /// </summary>
        public SyncContent SyncContent { get; private set; }

        /// <summary>
        /// Returns the sync query definition.
        /// </summary>
        public SyncQueryDefinition SyncQueryDefinition { get; private set; }

        /// <summary>
        /// The target tenant's master data context.
        /// </summary>
        public DataContext ServerDataContext { get; private set; }

        /// <summary>
        /// The current version of the target tenant's DB.
        /// </summary>
        public ulong ServerVersion { get; private set; }

        /// <summary>
        /// The replica id of the target tenant's database.
        /// </summary>
        public Guid ServerReplicaId { get; private set; }

        /// <summary>
        /// The model of the target tenant's database.
        /// </summary>
        public Model ServerModel { get; private set; }

        /// <summary>
        /// The source tenant's master data context.
        /// </summary>
        public DataContext ClientDataContext { get; private set; }

        /// <summary>
        /// The replica id of the source tenant's database.
        /// </summary>
        public Guid ClientReplicaId { get; private set; }

        /// <summary>
        /// The current version of the source tenant's DB
        /// </summary>
        public ulong ClientVersion { get; private set; }

        /// <summary>
        /// The model of the source tenant's database.
        /// </summary>
        public Model ClientModel { get; private set; }

        /// <summary>
        /// The last received anchor of a model entity on the server.
        /// </summary>
        public ulong ModelLastReceivedAnchor { get; private set; }

        /// <summary>
        /// The last sent anchor of a model entity on the server.
        /// </summary>
        public ulong ModelLastSentAnchor { get; private set; }

        /// <summary>
        /// The current sync step.
        /// </summary>
        public SyncStep CurrentSyncStep { get; set; }

        /// <summary>
        /// The current list of entity uuids that have changed.
        /// </summary>
        public EntityObject[] CurrentDataBatchItems { get; set; }

        /// <summary>
        /// Indicates a batch data offset.
        /// </summary>
        public uint CurrentBatchDataOffset { get; set; }

        /// <summary>
        /// The <see cref="ModelEntity"/> that is sync'ed at the moment.
        /// </summary>
        public SyncModelEntity CurrentSyncEntity
        {
            get
            {
                if (this.SyncEntities == null)
                {
                    throw new InvalidOperationException("List of entities to be sync'ed is not defined (didn't you call CalculateSyncOrder?)");
                }

                // Yields null before the first MoveToNextSyncEntity (index -1, as after
                // ResetBatchState or a new order) and if the index ever passes the end; only a
                // missing list throws.
                return (this.CurrentSyncEntityIndex >= 0) && (this.CurrentSyncEntityIndex < this.SyncEntities.Count) ? this.SyncEntities[this.CurrentSyncEntityIndex] : null;
            }
        }

        /// <summary>
        /// The current source of the sync.
        /// </summary>
        public PartnerType CurrentSyncSource { get; private set; }

        public bool IsLastSyncEntity
        {
            get
            {
                if (this.SyncEntities == null)
                {
                    throw new InvalidOperationException("List of entities to be sync'ed is not defined (didn't you call CalculateSyncOrder?)");
                }

                // Compares the cursor to the last index. For an empty list Count - 1 is -1, so
                // right after an order is calculated (index -1) the session already counts as
                // being on its last entity, which lets StartNextBatch go straight on to the next
                // step.
                return (this.CurrentSyncEntityIndex == (this.SyncEntities.Count - 1));
            }
        }

        public bool IsSyncEntityOrderCalculated
        {
            get
            {
                // True from CalculateUpdateSyncOrder until ResetBatchState sets the list back to
                // null.
                return (this.SyncEntities != null);
            }
        }

        /// <summary>
        /// The current sync exception.
        /// </summary>
        public Exception Exception { get; set; }

        /// <summary>
        /// The time the sync attempt was started.
        /// </summary>
        public DateTime SyncAttemptStarted { get; set; }

        /// <summary>
        /// Ids of objects that could not be synced because required properties are missing.
        /// </summary>
        internal List<SyncId> MissingObjectUuids { get; private set; }

        /// <summary>
        /// Contains a list of objects to delete.
        /// </summary>
        internal List<EntityObjectIdentification> ObjectDeleteList { get; private set; }

        /// <summary>
        /// List of the last received anchors.
        /// </summary>
        public List<Guid> LastReceivedAnchorList { get; private set; }

        /// <summary>
        /// Queue of the last sent anchors.
        /// </summary>
        public List<Guid> LastSentAnchorQueue { get; private set; }

        /// <summary>
        /// Indicates whether to leave chunks out of sync.
        /// </summary>
        internal bool SkipChunks { get; set; }

        /// <summary>
        /// List of models entities in sync order.
        /// </summary>
        internal IList<SyncModelEntity> SyncEntities { get; set; }

        /// <summary>
        /// Indicates whether to use transactions while sync'ing. If not
        /// the entities will be deleted before any update occurs on the target data context.
        /// </summary>
        public bool UseTransactions { get; private set; }

        /// <summary>
        /// Indicates the last tried blob and retry count.
        /// </summary>
        internal BlobRetryInfo BlobRetryInfo { get; set; }

        /// <summary>
        /// The current index into <see cref="SyncEntities"/> to handle
        /// the current entity.
        /// </summary>
        private int CurrentSyncEntityIndex { get; set; }

        /// <summary>
        /// Indicates whether the sync session is an initial sync.
        /// </summary>
        public bool IsInitialSync { get; private set; }

        /// <summary>
        /// The account uuid to sync.
        /// </summary>
        public Guid CurrentUserAccountUuid { get; set; }

        public Guid CurrentDeviceId { get; set; }

        /// <summary>
        /// Advances the cursor by one and returns true, or returns false and leaves it unchanged at
        /// the last entity. With three entities a fresh cursor goes -1, 0, 1, 2, then false.
        /// </summary>
        public bool MoveToNextSyncEntity()
        {
            if (this.SyncEntities == null)
            {
                throw new InvalidOperationException("List of entities to be sync'ed is not defined (didn't you call CalculateSyncOrder?)");
            }

            if (!this.IsLastSyncEntity)
            {
                ++this.CurrentSyncEntityIndex;
                //Clear missing objects, since all missing properties may be filled in this step
                this.MissingObjectUuids.Clear();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Both contexts are refreshed first so changes from the model sync step are seen; the
        /// client model comes from GetWritableModel(true) while the server uses the context's Model
        /// property directly.
        /// </summary>
        public void RefreshModels()
        {
            this.ClientDataContext.RefreshModel();
            this.ClientModel = this.ClientDataContext.GetWritableModel(true);
            this.ServerDataContext.RefreshModel();
            this.ServerModel = this.ServerDataContext.Model;
        }

        /// <summary>
        /// Resets the cursor to -1 so the next MoveToNextSyncEntity lands on the first entity of
        /// the new order.
        /// </summary>
        public void CalculateUpdateSyncOrder(Model model)
        {
            this.CurrentSyncEntityIndex = -1;
            this.SyncEntities = this.CalculateSyncOrder(model);
        }

        public void CalculateDeleteSyncOrder()
        {
            this.CurrentSyncEntityIndex = -1;
            // Reuses the update order reversed, so entities are visited for deletion in the
            // opposite order to insert and update; the update order must have been calculated
            // first, since reversing a null list throws.
            this.SyncEntities = this.SyncEntities.Reverse().ToList();
        }

        /// <summary>
        /// Builds the ordered entity list from the model and attaches, for each entity, the last
        /// received and sent anchors stored in the client database, whichever side is the source.
        /// </summary>
        public List<SyncModelEntity> CalculateSyncOrder(Model model)
        {
            Func<ModelEntityBase, bool> filter;
            // With SkipChunks set, SYS_Chunk is left out of both the order and the completeness
            // check below, so its absence is not treated as an error.
            if (this.SkipChunks)
            {
                filter = e => (e.SyncBehavior != SyncContent.None) && (e.Name != "SYS_Chunk");
            }
            else
            {
                filter = e => e.SyncBehavior != SyncContent.None;
            }

            // Get all entities with a defined sync content in order
            var entitiesToSync = model.GetModelEntitiesInOrder(filter);

            // Transform list of sync entities
            var entitiesToSyncOrderd = entitiesToSync.Select(entity => new SyncModelEntity
            {
                Entity = entity,
                LastReceivedAnchor = this.ClientDataContext.DbClient.GetLastReceivedAnchor(entity.ElementGuid),
                LastSentAnchor = this.ClientDataContext.DbClient.GetLastSentAnchor(entity.ElementGuid),
            }).ToList();

            // Get sync'ed and not sync'ed entities from the model complete set
            var notSyncedEntities = from e in model.Entities.Where(filter) where !entitiesToSyncOrderd.Any(me => me.Entity == e) select e;
            // Any entity that passes the filter but is missing from the ordered result could not
            // be placed by GetModelEntitiesInOrder; their names are logged and the whole sync
            // stops with a SyncException.
            if (notSyncedEntities.Any())
            {
                var x = String.Join(", ", notSyncedEntities.Select(e => e.Name));
                Logger.Write(LogLevel.Error, x);
                throw new SyncException("Loops in the model are currently not supported!");
            }

            return entitiesToSyncOrderd.ToList();
        }

        /// <summary>
        /// Moves the step machine on by one stage or one entity. The branches are checked in order:
        /// Init, ModelSync, the end of DataUpdate, the end of DataDelete, and otherwise a plain
        /// move to the next entity within the current step.
        /// </summary>
        public void StartNextBatch(SyncProviderBase sender)
        {
            // Find out who is currently sync'ing
            this.CurrentSyncSource = sender is ClientSyncProvider ? PartnerType.Server : PartnerType.Client;
            // A ClientSyncProvider receives changes, so the server is the source; any other sender
            // means the client is the source and its context is read.
            var sourceDataContext = this.CurrentSyncSource == PartnerType.Client ? this.ClientDataContext : this.ServerDataContext;

            // Models are refreshed here because the model sync step may have changed them, and the
            // order is taken from the source side's model; the final move puts the cursor on the
            // first entity.
            Action doDataUpdate = () =>
            {
                // Prepare model to stream all changes for insert/update operation
                this.CurrentSyncStep = SyncStep.DataUpdate;
                this.RefreshModels();
                this.CalculateUpdateSyncOrder(this.CurrentSyncSource == PartnerType.Client ? this.ClientModel : this.ServerModel);
                if (Logger.LogLevel == LogLevel.Data)
                {
                    var x = String.Join(", ", this.SyncEntities.Select(se => se.Entity.Name));
                    Logger.Write(LogLevel.Data, "DataUpdate: {0}", x);
                }
                this.MoveToNextSyncEntity();
            };

            // Neither refreshes the models nor recalculates the order; it reverses the list just
            // used for updates.
            Action doDataDelete = () =>
            {
                // Prepare model to stream all changes for delete operation
                this.CurrentSyncStep = SyncStep.DataDelete;
                this.CalculateDeleteSyncOrder();
                if (Logger.LogLevel == LogLevel.Data)
                {
                    var x = String.Join(", ", this.SyncEntities.Select(se => se.Entity.Name));
                    Logger.Write(LogLevel.Data, "DataDelete: {0}", x);
                }
                this.MoveToNextSyncEntity();
            };

            // Do we need to update models?
            if (this.CurrentSyncStep == SyncStep.Init)
            {
                // The sync transaction is begun only here, on the first batch, and ended only
                // after the final deletes, so every later batch runs inside it.
                sender.BeginSyncTransaction();
                // && binds tighter than ||, so the shortcut applies when the client is the source
                // with a Custom context, or whenever only Config content is synced regardless of
                // source; either way ModelSync is skipped.
                if ((this.CurrentSyncSource == PartnerType.Client) && (sourceDataContext.DataContextType == DataContextType.Custom) || (this.SyncContent == SyncContent.Config))
                {
                    // Lifecycle shortcut: The client can skip model sync'ing operation since
                    // it is a read-only instance on the client => Server
                    doDataUpdate();
                    return;
                }

                // Do model sync'ing first
                this.CurrentSyncStep = SyncStep.ModelSync;
                // No need to move to the next entity since it is done inside CreateModelSet (see SyncProvider for reference)
                return;
            }

            if (this.CurrentSyncStep == SyncStep.ModelSync)
            {
                // Start data update
                doDataUpdate();
                return;
            }

            // Start data delete
            if ((this.CurrentSyncStep == SyncStep.DataUpdate) && this.IsLastSyncEntity)
            {
                // Reached on the batch after the last entity's update, so deletes only start once
                // all inserts and updates are done.
                doDataDelete();
                return;
            }

            // Do the actual deletion
            if ((this.CurrentSyncStep == SyncStep.DataDelete) && this.IsLastSyncEntity)
            {
                DataContext context;
                Guid replicaId;
                // The receiving context does the deleting, and the replica id passed is the other
                // side's, the source of the deletions.
                if (sender is ServerSyncProvider)
                {
                    context = this.ServerDataContext;
                    replicaId = this.ClientReplicaId;
                }
                else
                {
                    context = this.ClientDataContext;
                    replicaId = this.ServerReplicaId;
                }

                // Get all sync'ed entities for dropping of cyclic FKs
                var entitiesToSync = (from oid in this.ObjectDeleteList.Select(o => o.EntityUuid).Distinct()
                                      from e in context.Model.Entities
                                      where e.ElementGuid == oid
                                      select e).ToArray();

                // Cyclic foreign keys are dropped only for entities that have rows queued for
                // deletion, matched by uuid against the receiving model, and are recreated after
                // the delete, so rows that reference each other can be removed in one call.
                foreach (var entity in entitiesToSync)
                {
                    context.DbClient.DropCyclicRelationForeignKeyConstraints(entity as ModelEntity);
                }

                // Delete all objects (sources)
                context.DeleteObjects(this.ObjectDeleteList, replicaId);
                // The list is emptied once applied, so it only ever holds rows queued since the
                // last final delete.
                this.ObjectDeleteList.Clear();

                foreach (var entity in entitiesToSync)
                {
                    context.DbClient.CreateCyclicRelationForeignKeyConstraints(entity as ModelEntity);
                }

                // The sync is finishing
                sender.EndSyncTransaction(sender.SyncSessionContext);
                // Done with the cursor at -1 ends the run; a further StartNextBatch call only
                // moves the cursor, and only ResetBatchState returns the session to Init.
                this.CurrentSyncStep = SyncStep.Done;
                this.CurrentSyncEntityIndex = -1;

                return;
            }

            // Within DataUpdate or DataDelete this advances to the next entity; the return value
            // is not needed because the last-entity cases were handled above.
            this.MoveToNextSyncEntity();
        }

        public void ResetBatchState()
        {
            // Putting SyncEntities back to null makes CurrentSyncEntity, IsLastSyncEntity and
            // MoveToNextSyncEntity throw until an order is calculated again.
            this.CurrentSyncEntityIndex = -1;
            this.SyncEntities = null;
            this.CurrentSyncStep = SyncStep.Init;
        }
    }
}
