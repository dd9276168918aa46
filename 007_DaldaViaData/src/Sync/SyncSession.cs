/*
 * Holds everything one client–server synchronization needs and drives its phases. Create reads
 * both replicas' sync configuration, refreshes both models, loads the model anchors and the
 * embedded sync query definition, and leaves the session at NotStarted. Each StartNextBatch call
 * advances a step machine: an optional Model step, then DataUpdate over entities in dependency
 * order, then DataDelete over the same entities reversed, and finally applying queued deletes and
 * moving to Blobs. The entity order lives in SyncEntities with CurrentSyncEntityIndex as a cursor
 * starting at -1, and the members reading it throw until an order is calculated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using Microsoft.Synchronization;
using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Holds the state of a synchronization between a client and a server data context.
    /// </summary>
    internal sealed class SyncSession
    {
        private const string SyncOrderNotCalculatedMessage = "List of entities to be sync'ed is not defined (didn't you call CalculateSyncOrder?)";

        private SyncSession()
        {
        }

        public SyncContent SyncContent { get; private set; }

        public List<Guid> LastReceivedAnchorList { get; private set; }

        public List<Guid> LastSentAnchorQueue { get; private set; }

        public bool UseTransactions { get; private set; }

        public bool IsInitialSync { get; private set; }

        public SyncQueryDefinition SyncQueryDefinition { get; private set; }

        public Guid CurrentUserAccountUuid { get; set; }

        public Guid CurrentDeviceId { get; set; }

        public DateTime SyncAttemptStarted { get; set; }

        public Exception Exception { get; set; }

        public DataContext ServerDataContext { get; private set; }

        public ulong ServerVersion { get; private set; }

        public Guid ServerReplicaId { get; private set; }

        public Model ServerModel { get; private set; }

        public DataContext ClientDataContext { get; private set; }

        public Guid ClientReplicaId { get; private set; }

        public ulong ClientVersion { get; private set; }

        public Model ClientModel { get; private set; }

        public ulong ModelLastReceivedAnchor { get; private set; }

        public ulong ModelLastSentAnchor { get; private set; }

        public SyncStep CurrentSyncStep { get; set; }

        public EntityObject[] CurrentDataBatchItems { get; set; }

        public uint CurrentBatchDataOffset { get; set; }

        /// <summary>
        /// Returns null rather than throwing while the cursor is at -1 before the first move, or
        /// whenever it lies outside the list.
        /// </summary>
        public SyncModelEntity CurrentSyncEntity
        {
            get
            {
                if (SyncEntities == null)
                {
                    throw new InvalidOperationException(SyncOrderNotCalculatedMessage);
                }

                if (CurrentSyncEntityIndex >= 0 && CurrentSyncEntityIndex < SyncEntities.Count)
                {
                    return SyncEntities[CurrentSyncEntityIndex];
                }

                return null;
            }
        }

        public PartnerType CurrentSyncSource { get; private set; }

        /// <summary>
        /// With an empty order, Count - 1 is -1, so a fresh cursor already counts as last. With
        /// three entities it becomes true at index 2.
        /// </summary>
        public bool IsLastSyncEntity
        {
            get
            {
                if (SyncEntities == null)
                {
                    throw new InvalidOperationException(SyncOrderNotCalculatedMessage);
                }

                return CurrentSyncEntityIndex == SyncEntities.Count - 1;
            }
        }

        public bool IsSyncEntityOrderCalculated
        {
            get { return SyncEntities != null; }
        }

        /// <summary>
        /// Cleared on each move to another entity by MoveToNextSyncEntity.
        /// </summary>
        internal List<SyncId> MissingObjectUuids { get; private set; }

        /// <summary>
        /// Deletes gathered here are applied together in StartNextBatch once the last DataDelete
        /// entity is done, and the list is then cleared.
        /// </summary>
        internal List<EntityObjectIdentification> ObjectDeleteList { get; private set; }

        internal bool SkipChunks { get; set; }

        internal BlobRetryInfo BlobRetryInfo { get; set; }

        internal IList<SyncModelEntity> SyncEntities { get; set; }

        private int CurrentSyncEntityIndex { get; set; }

        public static SyncSession Create(DataContext clientContext, DataContext serverContext, SyncContent syncContent, bool useTransactions, bool isInitialSync)
        {
            var session = new SyncSession();
            // Blob garbage collection cleanup is switched off on both contexts for this session.
            clientContext.DbClient.CleanupBlobGarbageCollection = false;
            serverContext.DbClient.CleanupBlobGarbageCollection = false;
            session.MissingObjectUuids = new List<SyncId>();
            session.ObjectDeleteList = new List<EntityObjectIdentification>();
            session.LastReceivedAnchorList = new List<Guid>();
            session.LastSentAnchorQueue = new List<Guid>();
            session.UseTransactions = useTransactions;
            session.IsInitialSync = isInitialSync;
            session.ClientDataContext = clientContext;
            session.SyncContent = syncContent;
            session.ServerDataContext = serverContext;

            TenantDatabaseVersion serverConfig = session.ServerDataContext.DbClient.GetSyncConfig(null);
            session.ServerReplicaId = serverConfig.ReplicaId;
            // A server without a current version counts as version 0. The client config must carry
            // one, since .Value throws on null.
            session.ServerVersion = serverConfig.CurrentVersion ?? 0;

            TenantDatabaseVersion clientConfig = clientContext.DbClient.GetSyncConfig(null);
            session.ClientVersion = clientConfig.CurrentVersion.Value;
            session.ClientReplicaId = clientConfig.ReplicaId;

            session.RefreshModels();

            // The model's own anchors are stored under the entity uuid of SYS_Entity, which is
            // read from the client through a query.
            var entityUuid = (Guid)session.ClientDataContext
                .SelectSingle("From E In Entity Where E.EntityName = 'SYS_Entity' Select New With { E.EntityUuid }", null)
                .GetMember("EntityUuid");
            session.ModelLastReceivedAnchor = session.ClientDataContext.DbClient.GetLastReceivedAnchor(entityUuid);
            session.ModelLastSentAnchor = session.ClientDataContext.DbClient.GetLastSentAnchor(entityUuid);

            // Puts the step machine at NotStarted with no entity order, which the first
            // StartNextBatch call expects.
            session.ResetBatchState();
            session.CurrentUserAccountUuid = Guid.Empty;

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("DaldaVia.Data.Sync.SyncQueryDefinition.xaml"))
            {
                // The as cast yields null if the resource does not load as a SyncQueryDefinition.
                session.SyncQueryDefinition = XamlReader.Load(stream) as SyncQueryDefinition;
            }

            return session;
        }

        /// <summary>
        /// Advances the cursor unless it is already on the last entity. On the last entity it
        /// returns false and leaves the index unchanged, so callers can tell the pass is over.
        /// </summary>
        public bool MoveToNextSyncEntity()
        {
            if (SyncEntities == null)
            {
                throw new InvalidOperationException(SyncOrderNotCalculatedMessage);
            }

            if (!IsLastSyncEntity)
            {
                CurrentSyncEntityIndex++;
                MissingObjectUuids.Clear();
                return true;
            }

            return false;
        }

        public void RefreshModels()
        {
            ClientDataContext.RefreshModel();
            // The client contributes a writable model and the server its current model.
            // startDataUpdate calls this so the DataUpdate order is built from freshly refreshed
            // models.
            ClientModel = ClientDataContext.GetWritableModel(true);
            ServerDataContext.RefreshModel();
            ServerModel = ServerDataContext.Model;
        }

        public void CalculateUpdateSyncOrder(Model model)
        {
            CurrentSyncEntityIndex = -1;
            SyncEntities = CalculateSyncOrder(model);
        }

        /// <summary>
        /// Reuses the update order reversed, so CalculateUpdateSyncOrder must have run first. For
        /// example, an update order of A, B, C becomes a delete order of C, B, A.
        /// </summary>
        public void CalculateDeleteSyncOrder()
        {
            CurrentSyncEntityIndex = -1;
            SyncEntities = SyncEntities.Reverse().ToList();
        }

        public List<SyncModelEntity> CalculateSyncOrder(Model model)
        {
            Func<ModelEntityBase, bool> filter;
            if (SkipChunks)
            {
                // Entities with SyncBehavior 0 never take part. With SkipChunks set, SYS_Chunk is
                // left out as well.
                filter = e => e.SyncBehavior != 0 && e.Name != "SYS_Chunk";
            }
            else
            {
                filter = e => e.SyncBehavior != 0;
            }

            List<ModelEntityBase> orderedEntities = model.GetModelEntitiesInOrder(filter);
            // Each entity is paired with the client's last received and last sent anchors, which
            // are looked up once here.
            List<SyncModelEntity> result = orderedEntities
                .Select(entity => new SyncModelEntity
                {
                    Entity = entity,
                    LastReceivedAnchor = ClientDataContext.DbClient.GetLastReceivedAnchor(entity.ElementGuid),
                    LastSentAnchor = ClientDataContext.DbClient.GetLastSentAnchor(entity.ElementGuid)
                })
                .ToList();

            // A syncable entity missing from the ordered list could not be placed, which is
            // treated as a loop in the model. Its name is logged and the sync fails.
            IEnumerable<ModelEntityBase> unorderedEntities = model.Entities
                .Where(filter)
                .Where(e => !result.Any(me => ReferenceEquals(me.Entity, e)));
            if (unorderedEntities.Any())
            {
                string entityNames = string.Join(", ", unorderedEntities.Select(e => e.Name));
                Logger.Write(LogLevel.Error, entityNames);
                throw new SyncException("Loops in the model are currently not supported!");
            }

            return result.ToList();
        }

        public void StartNextBatch(SyncProviderBase sender)
        {
            // The sender's type picks the source side: a ClientSyncProvider sender makes the
            // server the current source, and any other sender makes the client the source.
            CurrentSyncSource = sender is ClientSyncProvider ? PartnerType.Server : PartnerType.Client;
            DataContext sourceContext = CurrentSyncSource == PartnerType.Client ? ClientDataContext : ServerDataContext;

            // Both phase starters set the step, compute the order and move the cursor onto the
            // first entity, so CurrentSyncEntity is usable right after.
            Action startDataUpdate = () =>
            {
                CurrentSyncStep = SyncStep.DataUpdate;
                RefreshModels();
                CalculateUpdateSyncOrder(CurrentSyncSource == PartnerType.Client ? ClientModel : ServerModel);
                if (Logger.LogLevel == LogLevel.Verbose)
                {
                    string entityNames = string.Join(", ", SyncEntities.Select(se => se.Entity.Name));
                    Logger.Write(LogLevel.Verbose, "DataUpdate: {0}", entityNames);
                }

                MoveToNextSyncEntity();
            };

            Action startDataDelete = () =>
            {
                CurrentSyncStep = SyncStep.DataDelete;
                CalculateDeleteSyncOrder();
                if (Logger.LogLevel == LogLevel.Verbose)
                {
                    string entityNames = string.Join(", ", SyncEntities.Select(se => se.Entity.Name));
                    Logger.Write(LogLevel.Verbose, "DataDelete: {0}", entityNames);
                }

                MoveToNextSyncEntity();
            };

            // The first call opens the sender's sync transaction. The Model step is skipped when
            // the client is the source on a client-type context, or when only data is synced.
            if (CurrentSyncStep == SyncStep.NotStarted)
            {
                sender.BeginSyncTransaction();
                if ((CurrentSyncSource == PartnerType.Client && sourceContext.DataContextType == DataContextType.Client)
                    || SyncContent == SyncContent.DataOnly)
                {
                    startDataUpdate();
                    return;
                }

                CurrentSyncStep = SyncStep.Model;
                return;
            }

            if (CurrentSyncStep == SyncStep.Model)
            {
                startDataUpdate();
                return;
            }

            // Within a phase, each call advances one entity. The switch to the next phase happens
            // on the call made after the last entity.
            if (CurrentSyncStep == SyncStep.DataUpdate && IsLastSyncEntity)
            {
                startDataDelete();
                return;
            }

            if (CurrentSyncStep == SyncStep.DataDelete && IsLastSyncEntity)
            {
                // Deletes go to the sender's side: a ServerSyncProvider sender targets the server
                // context and passes the client replica as the source of the deletes.
                DataContext targetContext = sender is ServerSyncProvider ? ServerDataContext : ClientDataContext;
                Guid sourceReplicaId = sender is ServerSyncProvider ? ClientReplicaId : ServerReplicaId;
                // Distinct entity uuids from the queued deletes are mapped to entities of the
                // target model.
                ModelEntityBase[] affectedEntities = ObjectDeleteList
                    .Select(o => o.EntityUuid)
                    .Distinct()
                    .SelectMany(eid => targetContext.Model.Entities.Where(e => e.ElementGuid == eid))
                    .ToArray();

                // Cyclic relation foreign keys are dropped before the bulk delete, so rows
                // referencing each other can be removed, and they are recreated afterwards.
                foreach (ModelEntityBase entity in affectedEntities)
                {
                    targetContext.DbClient.DropCyclicRelationForeignKeyConstraints(entity as ModelEntity);
                }

                targetContext.DeleteObjects(ObjectDeleteList, sourceReplicaId);
                ObjectDeleteList.Clear();

                foreach (ModelEntityBase entity in affectedEntities)
                {
                    targetContext.DbClient.CreateCyclicRelationForeignKeyConstraints(entity as ModelEntity);
                }

                // The transaction opened in the NotStarted step ends here. The cursor resets to -1
                // for the Blobs step, and the delete order stays in place.
                sender.EndSyncTransaction(sender.SyncSessionContext);
                CurrentSyncStep = SyncStep.Blobs;
                CurrentSyncEntityIndex = -1;
                return;
            }

            MoveToNextSyncEntity();
        }

        public void ResetBatchState()
        {
            CurrentSyncEntityIndex = -1;
            SyncEntities = null;
            CurrentSyncStep = SyncStep.NotStarted;
        }
    }
}
