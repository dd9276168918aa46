/*
 * Implements the Sync Framework knowledge-provider callbacks shared by the client and server
 * sides, and splits each session into model, data, data-delete and blob steps chosen by the shared
 * SyncSession. The framework calls BeginSession, then GetSyncBatchParameters and GetChangeBatch to
 * build each batch and ProcessChangeBatch to apply it, then EndSession; the abstract members
 * supply the reads and apply logic of each side. Step, entity, versions, anchors, paging state and
 * both data contexts live on SyncSession, so the two providers of one session see each other's
 * progress. Long data change lists are paged across calls through
 * SyncSession.CurrentDataBatchItems and CurrentBatchDataOffset. Transactions are opened and closed
 * explicitly around the run, with deletion-marker cleanup after a committed download and blob
 * cleanup at every session end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using Microsoft.Synchronization;

using DaldaVia.Common;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;

namespace DaldaVia.Data.Sync {
    /// <summary>
    /// The two sides are told apart with type checks; most if/else tests below treat any provider
    /// that is not a ClientSyncProvider as the server side, which decides the data context,
    /// transaction and progress step used.
    /// </summary>
    internal abstract class SyncProviderBase : KnowledgeSyncProvider {
        /// <summary>
        /// Names of the model element tables whose deletion markers ReadModelDeletes queries one by
        /// one; a model element kind not listed here never has its deletes read.
        /// </summary>
        private static string[] modelEntities = { "Entity", "Property", "Relation", "ValidationRule", "ModelEntityInterface", "ModelAction", "EntityView", "Permission", "NamedSetDefinition", "Trigger", "Culture" };

        /// <summary>
        /// Raised at the start of each sync step and cleanup step with the step and, where an
        /// entity is current, its name and UUID, else an empty name and Guid.Empty; every raise
        /// checks for null first, so no subscriber is required.
        /// </summary>
        public event EventHandler<DaldaViaSyncProgressEventArgs> SyncStepStarted;

        /// <summary>
        /// Built once in the constructor and returned by IdFormats; every ItemChange, ChangeBatch
        /// and knowledge in this class uses it, so all ids must match its lengths.
        /// </summary>
        private SyncIdFormatGroup syncIdFormatGroup;
        public override SyncIdFormatGroup IdFormats {
            get {
                return syncIdFormatGroup;
            }
        }

        /// <summary>
        /// Set in BeginSession and cleared in EndSession; ProcessBlobChangeBatch passes it to the
        /// change applier, so it is only valid between those two calls.
        /// </summary>
        public SyncSessionContext SyncSessionContext { get; private set; }

        /// <summary>
        /// Knowledge of this replica for the current batch, rebuilt from ReplicaId and
        /// CurrentVersion in GetSyncBatchParameters and GetChangeBatch; every ItemChange takes its
        /// replica id from it and ProcessChangeBatch hands it to the apply methods, so it is null
        /// before the first of those calls.
        /// </summary>
        private SyncKnowledge syncKnowledge;
        /// <summary>
        /// Session state shared with the partner provider: current step, entity, versions, anchors,
        /// batch paging state and both data contexts.
        /// </summary>
        public SyncSession SyncSession { get; private set; }

        /// <summary>
        /// Tick count used as the local knowledge's tick whenever syncKnowledge is rebuilt; starts
        /// at 0 and can only be changed here or in a derived class.
        /// </summary>
        protected ulong CurrentVersion { get; set; }

        /// <summary>
        /// Replica id of this side, wrapped in a SyncId for knowledge and for the local item
        /// changes in ProcessBlobChangeBatch; stays Guid.Empty unless a derived class sets it.
        /// </summary>
        protected Guid ReplicaId { get; set; }

        /// <summary>
        /// Replica ids are a fixed 16 bytes, the size of one Guid, and item ids a fixed 32 bytes,
        /// room for the two Guids passed each time an item id is created below (16 + 16 = 32).
        /// </summary>
        public static SyncIdFormatGroup CreateSyncIdFormatGroup() {
            return new SyncIdFormatGroup {
                ReplicaIdFormat = { IsVariableLength = false, Length = 16 },
                ItemIdFormat = { IsVariableLength = false, Length = 32 }
            };
        }

        /// <summary>
        /// Applies a batch of record changes or of record deletes; ProcessChangeBatch routes both
        /// the Data and the DataDeletes steps here with the shared syncKnowledge.
        /// </summary>
        protected abstract void ProcessDataChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks);

        /// <summary>
        /// Applies a model batch; the retriever arrives untyped, as built by the partner's
        /// CreateChangeBatchForModel.
        /// </summary>
        protected abstract void ProcessModelChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, Object changeDataRetriever, SyncKnowledge knowledge);

        /// <summary>
        /// Called each time syncKnowledge is rebuilt for a non-model step, with the current
        /// entity's UUID, or Guid.Empty when no entity is current.
        /// </summary>
        protected abstract void BeginSyncBatch(Guid entityUuid, SyncKnowledge knowledge);

        /// <summary>
        /// Model-step counterpart of BeginSyncBatch, called at the same two points.
        /// </summary>
        protected abstract void BeginModelSyncBatch(SyncKnowledge knowledge);

        /// <summary>
        /// Returns the changed records of one entity for the partner replica;
        /// CreateChangeBatchForData copies the result into an array that is then paged out across
        /// batches.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity);

        protected abstract IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId);

        /// <summary>
        /// Returns deletion markers of one entity; each must carry a DeadEntity relation
        /// identifier, which becomes the entity part of the item id.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity);

        /// <summary>
        /// Returns deletion markers of model elements, with the same DeadEntity requirement as
        /// GetDataDeletes; they enter the model batch before the updates.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId);

        /// <summary>
        /// CreateChangeBatchForModel calls this once per changed element and again for the
        /// retriever, and ReadModelChanges once per call, so all of them read the model it returns.
        /// </summary>
        protected abstract Model GetModel();

        /// <summary>
        /// Starts with version 0, an empty replica id and no session context; BeginSession sets the
        /// context, while the version and replica id keep these values unless a derived class
        /// changes them.
        /// </summary>
        public SyncProviderBase(SyncSession session) : base() {
            syncIdFormatGroup = CreateSyncIdFormatGroup();
            SyncSession = session;
            CurrentVersion = 0;
            ReplicaId = Guid.Empty;
            SyncSessionContext = null;
        }

        /// <summary>
        /// Opens a transaction on the side this provider belongs to, and only when
        /// SyncSession.UseTransactions is set; otherwise it does nothing.
        /// </summary>
        internal void BeginSyncTransaction() {
            if (SyncSession.UseTransactions) {
                if (this is ClientSyncProvider) {
                    SyncSession.ClientDataContext.DbClient.BeginTransaction();
                }
                else {
                    // The server records the sync attempt before BeginTransaction, so that record
                    // is not part of the transaction a failed run rolls back in
                    // EndSyncTransaction.
                    SyncSession.ServerDataContext.DbClient.UpdateLastSyncAttempt(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId);
                    SyncSession.ServerDataContext.DbClient.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// Commits or rolls back the transaction opened by BeginSyncTransaction, depending on
        /// whether the session was canceled or reported a status. On success only the receiving
        /// provider commits: the client provider when the server is the source, the server provider
        /// when the client is the source. Anchors and the client record are written around their
        /// side's commit as shown below.
        /// </summary>
        internal void EndSyncTransaction(SyncSessionContext syncSessionContext) {
            // Records this device on a data context: an initial sync registers it, later ones
            // update it with the attempt start time and a success flag of true.
            Action<DataContext, Boolean> doUpdateClient = (context, isInitial) => {
                if (isInitial) {
                    context.DbClient.RegisterClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted);
                }
                else {
                    context.DbClient.UpdateClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted, true);
                }
            };

            // Computed once and captured by both logging lambdas and all branches below.
            var isClientSyncProvider = this is ClientSyncProvider;

            // Logs the transaction count on both sides before the commit or rollback, to compare
            // with the matching log at the end.
            Logger.Write(LogLevel.SyncDebug, () => {
                var message = new StringBuilder("Before EndSyncTransaction:\r\n");
                message.AppendFormat("IsClientSyncProvider: {0}\r\n", isClientSyncProvider);
                message.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);
                message.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);

                return message.ToString();
            });

            if (SyncSession.UseTransactions) {
                // A session counts as successful only when it was not canceled and no
                // SyncSessionStatus was reported; that status carries the failure's message and
                // stack trace.
                if (!syncSessionContext.IsCanceled() && syncSessionContext.SyncSessionStatus == null) {
                    if (isClientSyncProvider) {
                        // The client provider commits only when the client was not the source,
                        // that is when it received data; as the source it does nothing here.
                        if (SyncSession.CurrentSyncSource != PartnerType.Client) {
                            // Read before the commit; a null result marks an initial sync, which
                            // makes doUpdateClient register the client instead of updating it on
                            // both sides.
                            var syncClient = isClientSyncProvider ? SyncSession.ClientDataContext.DbClient.GetActiveSyncClient(SyncSession.CurrentDeviceId) : SyncSession.ServerDataContext.DbClient.GetActiveSyncClient(SyncSession.CurrentDeviceId);

                            // Each received anchor is stored with the server version before the
                            // client commit, so it is committed together with the received data.
                            SyncSession.LastReceivedAnchorList.ForEach(e => SyncSession.ClientDataContext.DbClient.SetLastReceivedAnchor(SyncSession.ServerVersion, e));

                            SyncSession.ClientDataContext.DbClient.TryCommitTransaction();

                            // Dead cleanup runs only after the client commit and covers both
                            // databases, client first; the server provider never calls these
                            // methods.
                            DoDeadCleanupClient();

                            DoDeadCleanupServer();

                            // Server record first, then client; both use the initial-sync decision
                            // taken before the commit.
                            doUpdateClient(SyncSession.ServerDataContext, syncClient == null);
                            doUpdateClient(SyncSession.ClientDataContext, syncClient == null);
                        }
                    }
                    else {
                        if (SyncSession.CurrentSyncSource != PartnerType.Server) {
                            // Recorded before TryCommitTransaction, while the server transaction
                            // is still open.
                            SyncSession.ServerDataContext.DbClient.UpdateLastSuccessfulUpload(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId);

                            // Sent anchors are written to the client database, each with the
                            // client version, only when the server commit reports success.
                            if (SyncSession.ServerDataContext.DbClient.TryCommitTransaction()) {
                                SyncSession.LastSentAnchorQueue.ForEach(e => SyncSession.ClientDataContext.DbClient.SetLastSentAnchor(SyncSession.ClientVersion, e));
                            }
                        }
                    }
                }
                else {
                    // On failure the client rolls back and updates its client record with a
                    // success flag of false, while the server only rolls back; both log the status
                    // message and stack trace.
                    if (isClientSyncProvider) {
                        SyncSession.ClientDataContext.DbClient.TryRollbackTransaction();
                        SyncSession.ClientDataContext.DbClient.UpdateClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted, false);
                        Logger.Write(LogLevel.Error, string.Format("An exception occurred during sync on the client: {0}\n\n{1}", syncSessionContext.SyncSessionStatus.Message, syncSessionContext.SyncSessionStatus.StackTrace));
                    }
                    else {
                        SyncSession.ServerDataContext.DbClient.TryRollbackTransaction();
                        Logger.Write(LogLevel.Error, string.Format("An exception occurred during sync on the server: {0}\n\n{1}", syncSessionContext.SyncSessionStatus.Message, syncSessionContext.SyncSessionStatus.StackTrace));
                    }
                }
            }

            // Logs the same counts after the commit or rollback; this runs also when
            // UseTransactions is off.
            Logger.Write(LogLevel.SyncDebug, () => {
                var message = new StringBuilder("After EndSyncTransaction:\r\n");
                message.AppendFormat("IsClientSyncProvider: {0}\r\n", isClientSyncProvider);
                message.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);
                message.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);

                return message.ToString();
            });
        }

        /// <summary>
        /// Reads the records of one entity changed between the two timestamps for the partner
        /// replica. The WQL text comes from the entity's own entry in SyncTableDefinitions when one
        /// exists, else from DefaultQueryForChanges, and its {0} placeholder becomes the entity
        /// name; all four named parameters are bound whichever query is chosen.
        /// </summary>
        protected IEnumerable<EntityObject> ReadDataChanges(DataContext context, string entityName, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId) {
            var parameters = new QueryParameter[] {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId),
                new QueryParameter("@UserAccountUuid", SyncSession.CurrentUserAccountUuid)
            };

            var defaultQuery = SyncSession.SyncQueryDefinition.DefaultQueryForChanges;

            var query = SyncSession.SyncQueryDefinition.SyncTableDefinitions.Where(d => d.EntityName == entityName);
            // When several definitions share the entity name the first one wins; with none, the
            // default query stays.
            if (query.Count() != 0) {
                defaultQuery = query.First().QueryForChanges;
            }

            string wqlQuery = string.Format(CultureInfo.InvariantCulture, defaultQuery, entityName);
            // Blobs are read as content, so the returned objects carry the binary values
            // themselves; the context's environment is passed through to the select.
            var result = context.DbClient.Select(wqlQuery, context.Model, new SelectSettings { BlobHandling = BlobHandling.AsContent, Environment = context.Environment }, parameters, null);

            // Localized text values are fetched in a second step, one call per returned object,
            // and only when the entity has at least one localized text property; 200 changed rows
            // mean 200 extra reads.
            if (context.Model.Entities[entityName].Properties.Any(p => p is TextProperty && ((TextProperty)p).IsLocalized)) {
                foreach (EntityObject entityObject in result) {
                    context.DbClient.ReadLocalizedTextValues(entityObject);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the deletion markers of one entity from its DeadOf set, with the same timestamp
        /// window and partner filter as ReadDataChanges but a fixed query and no user account
        /// parameter.
        /// </summary>
        protected IEnumerable<EntityObject> ReadDataDeletes(DataContext context, string entityName, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId) {
            var parameters = new QueryParameter[] {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId)
            };

            string wqlQuery = string.Format(CultureInfo.InvariantCulture, "From D In DeadOf({0}) Where HasChanged(D, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select D", entityName);
            return context.Select(wqlQuery, parameters, null);
        }

        /// <summary>
        /// Runs the dead-marker query once per name in modelEntities, so 11 names give 11 selects;
        /// Union drops duplicates by the objects' equality, and ToList forces each select to run in
        /// its own loop pass.
        /// </summary>
        protected IEnumerable<EntityObject> ReadModelDeletes(DataContext context, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId) {
            var parameters = new QueryParameter[] {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId)
            };

            var result = new List<EntityObject>();
            foreach (var en in modelEntities) {
                string wqlQuery = string.Format(CultureInfo.InvariantCulture, "From D In DeadOf({0}) Where HasChanged(D, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select D", en);
                result = result.Union(context.Select(wqlQuery, parameters, null)).ToList();
            }

            return result;
        }

        /// <summary>
        /// Builds a deferred LINQ union of every model element whose HasChanged test passes for the
        /// window and partner. Only user and application-specific entities with SyncBehavior Both
        /// or DesignTimeData contribute their own elements; model-wide actions, named sets,
        /// permissions and cultures are added without that filter. Union removes elements reached
        /// twice, and the HasChanged tests run each time the result is enumerated.
        /// </summary>
        protected IEnumerable<ModelElement> ReadModelChanges(ulong minChangeTimestamp, ulong maxChangeTimestamp, Guid syncPartnerReplicaId) {
            var model = GetModel();

            // The entities themselves go in first; the loop below adds their members.
            var elements = (from e in (model.UserEntities.Union(model.ApplicationSpecificEntities))
                            where e.SyncBehavior == SyncContent.Both || e.SyncBehavior == SyncContent.DesignTimeData
                            select e).Where(e => e.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>();

            foreach (ModelEntityBase entity in (from e in (model.UserEntities.Union(model.ApplicationSpecificEntities))
                                                where e.SyncBehavior == SyncContent.Both || e.SyncBehavior == SyncContent.DesignTimeData
                                                select e)) {
                elements = elements.Union((from p in entity.Properties
                                           select p).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                elements = elements.Union((from r in entity.AllRelations
                                           select r).Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                elements = elements.Union((from i in entity.ImplementedInterfaces
                                           select i).Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                elements = elements.Union((from vr in entity.ValidationRules
                                           select vr).Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                elements = elements.Union((from p in entity.Permissions
                                           select p).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                // Permissions of the three named navigation entities are added again on every loop
                // pass; Union keeps one copy of each.
                elements = elements.Union((from p in model.Entities["SYS_UIModule"].Permissions.Union(model.Entities["SYS_NavigationSection"].Permissions).Union(model.Entities["SYS_NavigationCommand"].Permissions)
                                           select p).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                // Property permissions are flattened from each property; the anonymous pair only
                // feeds the filter and just the permission is kept, the same pattern used for
                // relation, action and view permissions.
                elements = elements.Union((from a in (from p in entity.Properties
                                                      from perm in p.Permissions
                                                      select new { p, perm })
                                           where a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)
                                           select a.perm).Cast<ModelElement>());
                elements = elements.Union((from a in (from p in entity.AllRelations
                                                      from perm in p.Permissions
                                                      select new { p, perm })
                                           where a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)
                                           select a.perm).Cast<ModelElement>());
                elements = elements.Union((from t in entity.Triggers
                                           select t).Where(t => t.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            }

            elements = elements.Union((from r in model.Actions
                                       select r).Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            elements = elements.Union((from a in (from r in model.Actions
                                                  from perm in r.Permissions
                                                  select new { r, perm })
                                       where a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)
                                       select a.perm).Cast<ModelElement>());

            // Views are kept when they have no target entity, when their target syncs at all
            // (SyncBehavior not None), or when the target is SYS_Entity whatever its SyncBehavior;
            // the same rule filters view permissions below.
            elements = elements.Union((from r in model.EntityViews
                                       select r).Where(r => r.TargetEntity == null || ((r.TargetEntity != null) && (r.TargetEntity.SyncBehavior != SyncContent.None || r.TargetEntity.Name == "SYS_Entity"))).Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            elements = elements.Union((from a in (from r in model.EntityViews
                                                  from perm in r.Permissions
                                                  select new { r, perm }).Where(a => a.r.TargetEntity == null || ((a.r.TargetEntity != null) && (a.r.TargetEntity.SyncBehavior != SyncContent.None || a.r.TargetEntity.Name == "SYS_Entity")))
                                       where a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)
                                       select a.perm).Cast<ModelElement>());

            elements = elements.Union((from s in model.NamedSetDefinitions
                                       select s).Where(s => s.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            elements = elements.Union((from p in model.Permissions
                                       select p).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            elements = elements.Union((from p in model.Cultures
                                       select p).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            return elements;
        }

        /// <summary>
        /// Hook checked by GetChangeBatch before a new batch is built; returning false aborts with
        /// an InvalidOperationException. The base accepts every partner.
        /// </summary>
        protected virtual bool VerifySyncPartnerReplicaId(Guid syncPartnerReplicaId) {
            return true;
        }

        /// <summary>
        /// Raises the matching cleanup step and runs blob cleanup on this provider's own database;
        /// EndSession calls it after every session, successful or not.
        /// </summary>
        void BlobCleanup() {
            Action<SyncProviderBase, SyncStep> doSyncStepStarted = (provider, syncStep) => {
                if (provider.SyncStepStarted != null) {
                    var args = new DaldaViaSyncProgressEventArgs {
                        EntityName = string.Empty,
                        EntityUuid = Guid.Empty,
                        SyncStep = syncStep
                    };

                    provider.SyncStepStarted(this, args);
                }
            };

            if (this is ClientSyncProvider) {
                doSyncStepStarted(this, SyncStep.LocalBlobCleanup);
                SyncSession.ClientDataContext.DbClient.DoBlobCleanup();
            }
            else {
                doSyncStepStarted(this, SyncStep.ServerBlobCleanup);
                SyncSession.ServerDataContext.DbClient.DoBlobCleanup();
            }
        }

        /// <summary>
        /// Removes client deletion markers up to the earliest last successful sync date over all
        /// clients, as the client database reports it, and always logs the count, even 0.
        /// </summary>
        void DoDeadCleanupClient() {
            Action<SyncProviderBase, SyncStep> doSyncStepStarted = (provider, syncStep) => {
                if (provider.SyncStepStarted != null) {
                    var args = new DaldaViaSyncProgressEventArgs {
                        EntityName = string.Empty,
                        EntityUuid = Guid.Empty,
                        SyncStep = syncStep
                    };

                    provider.SyncStepStarted(this, args);
                }
            };

            doSyncStepStarted(this, SyncStep.DeadCleanupClient);

            var numberOfCleanedEntries = SyncSession.ClientDataContext.DbClient.DoDeadCleanup(SyncSession.ClientDataContext.DbClient.GetLastSuccessfulSyncDateOverAllClients(), false);

            Logger.Write(LogLevel.MediumVerbosity, string.Format(CultureInfo.InvariantCulture, "{0} deads have been cleaned up!", numberOfCleanedEntries));
        }

        /// <summary>
        /// Cleans server deletion markers in up to two passes: first up to the earliest successful
        /// sync date over all clients, then a second pass whose cut-off depends on the type of the
        /// server's database client.
        /// </summary>
        void DoDeadCleanupServer() {
            Action<SyncProviderBase, SyncStep> doSyncStepStarted = (provider, syncStep) => {
                if (provider.SyncStepStarted != null) {
                    var args = new DaldaViaSyncProgressEventArgs {
                        EntityName = string.Empty,
                        EntityUuid = Guid.Empty,
                        SyncStep = syncStep
                    };

                    provider.SyncStepStarted(this, args);
                }
            };

            doSyncStepStarted(this, SyncStep.DeadCleanupServer);

            var lastCompletedSync = SyncSession.ServerDataContext.DbClient.GetLastSuccessfulSyncDateOverAllClients();

            //* Cleanup entries that are older than the minimum successful sync date for all previously synchronized clients.
            var numberOfCleanedEntries = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(lastCompletedSync, false);

            if (numberOfCleanedEntries > 0) {
                Logger.Write(LogLevel.MediumVerbosity, string.Format(CultureInfo.InvariantCulture, "{0} deads have been cleaned up!", numberOfCleanedEntries));
            }

            // A SQL Server Compact server database gets a date cut-off from its sync config; any
            // other database client is called with no date and true, leaving the cut-off to that
            // client.
            var errorStoreSqlCompactDbClient = SyncSession.ServerDataContext.DbClient as SqlCompactDbClient;

            if (errorStoreSqlCompactDbClient != null) {
                var config = SyncSession.ServerDataContext.DbClient.GetSyncConfig(null);
                if ((config != null) && (config.MaxPeriodWithoutSync != null)) {
                    if (config.MaxPeriodWithoutSync != null) {
                        //* Cleanup entries that are older than the maximum sync period. (Clients that have not synchronized since this time should be able to do an initial sync.)
                        numberOfCleanedEntries = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(DateTime.Now.AddDays((config.MaxPeriodWithoutSync * -1).Value), false);

                        Logger.Write(LogLevel.MediumVerbosity, string.Format(CultureInfo.InvariantCulture, "{0} deads that are older than {1} have been cleaned up!", numberOfCleanedEntries, config.MaxPeriodWithoutSync));

                    }
                }
            } else {
                numberOfCleanedEntries = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(null, true);

                if (numberOfCleanedEntries > 0) {
                    Logger.Write(LogLevel.MediumVerbosity, string.Format(CultureInfo.InvariantCulture, "{0} deads that are older than the maximum sync period have been cleaned up!", numberOfCleanedEntries));
                }
            }
        }

        /// <summary>
        /// Applies incoming blob changes through the Sync Framework's NotifyingChangeApplier, with
        /// a BlobChangeApplier as the save callback that gets PartnerType.Server on the client
        /// provider and PartnerType.Client otherwise. Every source item is paired with a local
        /// change of kind UnknownItem and unknown versions, so the applier treats each blob as not
        /// present on this side. FinishChanges is called once per batch after ApplyChanges returns;
        /// an exception from ApplyChanges skips it.
        /// </summary>
        void ProcessBlobChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks) {
            var localApplier = new NotifyingChangeApplier(this.IdFormats);
            var localChanges = (from c in sourceChanges select new ItemChange(this.IdFormats, new SyncId(this.ReplicaId), c.ItemId, ChangeKind.UnknownItem, SyncVersion.UnknownVersion, SyncVersion.UnknownVersion));
            var blobChangeApplier = new BlobChangeApplier(SyncSession, this is ClientSyncProvider ? PartnerType.Server : PartnerType.Client, this.IdFormats);
            localApplier.ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, localChanges, knowledge, new ForgottenKnowledge(), blobChangeApplier, this.SyncSessionContext, syncCallbacks);
            blobChangeApplier.FinishChanges();
        }

        /// <summary>
        /// Builds the first data batch for the current entity. Records are only read when the
        /// entity syncs in this direction (Both, ConfigurationData, or ClientData from the client
        /// provider) and its PersistBehavior is OneRowPerClient; every other case returns an empty
        /// retriever and adds nothing. The read is kept in SyncSession and paged out by
        /// FillNextDataChangeBatch, so later pages come from GetChangeBatch's early branch.
        /// </summary>
        private EntityObjectChangeDataRetriever CreateChangeBatchForData(SyncKnowledge destinationKnowledge, ChangeBatch result, uint batchSize) {
            Object changeDataRetriever = null;
            if (SyncSession.CurrentSyncEntity != null) {
                if (SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.Both || SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.ConfigurationData || (this is ClientSyncProvider && SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.ClientData)) {
                    if (SyncSession.CurrentSyncEntity.Entity.PersistBehavior == PersistBehavior.OneRowPerClient) {
                        var changes = GetDataChanges(destinationKnowledge.ReplicaId.GetGuidId(), SyncSession.CurrentSyncEntity.Entity).ToArray();

                        SyncSession.CurrentDataBatchItems = changes;
                        SyncSession.CurrentBatchDataOffset = 0;

                        // Example: 2500 changes with a batch size of 1000 add 1000 items now, and
                        // the remaining 1500 stay in CurrentDataBatchItems for the next two
                        // batches.
                        FillNextDataChangeBatch(batchSize, result, out changeDataRetriever);
                    }
                    else {
                        changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
                    }
                }
                else {
                    changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
                }
            }
            else {
                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }
            return (EntityObjectChangeDataRetriever)changeDataRetriever;
        }

        /// <summary>
        /// Adds all deletion markers of the current entity to the batch at once, without paging.
        /// Deletes are read only for entities with SyncBehavior Both or ConfigurationData and
        /// PersistBehavior OneRowPerClient, and never during an initial sync; unlike the change
        /// path, ClientData entities never send deletes.
        /// </summary>
        private EntityObjectChangeDataRetriever CreateDeleteBatchForData(SyncKnowledge destinationKnowledge, ChangeBatch result) {
            EntityObjectChangeDataRetriever changeDataRetriever = null;
            if (SyncSession.CurrentSyncEntity != null) {
                if (SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.Both || SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.ConfigurationData) {
                    if (SyncSession.CurrentSyncEntity.Entity.PersistBehavior == PersistBehavior.OneRowPerClient && !SyncSession.IsInitialSync) {
                        var changes = GetDataDeletes(destinationKnowledge.ReplicaId.GetGuidId(), SyncSession.CurrentSyncEntity.Entity);

                        foreach (EntityObject eo in changes) {
                            // The item id pairs the deleted entity's UUID from the DeadEntity
                            // relation with the object UUID, and both versions use replica key 0,
                            // the local replica in the knowledge's key map.
                            var change = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(eo.RelationIdentifiers["DeadEntity"].Value, eo.ObjectUuid), ChangeKind.Deleted, new SyncVersion(0, eo.CreationVersion), new SyncVersion(0, eo.LastUpdateVersion));
                            change.WorkEstimate = 1;
                            result.AddChange(change);
                        }

                        changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, changes, true, true, true);
                    }
                    else {
                        changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
                    }
                }
                else {
                    changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
                }
            }
            else {
                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }
            return changeDataRetriever;
        }

        /// <summary>
        /// Builds one complete model batch: deletion markers first, then every changed element as
        /// an update. The entity part of an element's item id is the UUID the model assigns to the
        /// element's runtime type, so all elements of one type share that part.
        /// </summary>
        private ModelElementChangeDataRetriever CreateChangeBatchForModel(SyncKnowledge destinationKnowledge, ChangeBatch result) {
            var deletes = GetModelDeletes(destinationKnowledge.ReplicaId.GetGuidId());

            foreach (EntityObject eo in deletes) {
                var change = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(eo.RelationIdentifiers["DeadEntity"].Value, eo.ObjectUuid), ChangeKind.Deleted, new SyncVersion(0, eo.CreationVersion), new SyncVersion(0, eo.LastUpdateVersion));
                change.WorkEstimate = 1;
                result.AddChange(change);
            }

            var changes = GetModelChanges(destinationKnowledge.ReplicaId.GetGuidId());
            foreach (var change in changes) {
                var c = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(GetModel().GetElementUuidForModelElementType(change.GetType()), change.ElementGuid), ChangeKind.Update, new SyncVersion(0, change.CreationVersion), new SyncVersion(0, change.LastUpdateVersion));
                c.WorkEstimate = 1;
                result.AddChange(c);
            }
            return new ModelElementChangeDataRetriever(IdFormats, changes, GetModel());
        }

        /// <summary>
        /// Lists blobs from the client database's fetch queue, always read through a
        /// SqlCompactDbClient cast whichever provider calls this; download is true when called on
        /// the server provider. Each blob id is paired with Guid.Empty as entity part, and both
        /// versions are the server version on download and the client version on upload.
        /// </summary>
        private BlobChangeDataRetriever CreateChangeBatchForBlobs(SyncKnowledge destinationKnowledge, ChangeBatch result, bool download) {
            var blobChanges = ((SqlCompactDbClient)SyncSession.ClientDataContext.DbClient).GetBlobsFromFetchQueue(download);
            foreach (var blobChange in blobChanges) {
                var change = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(Guid.Empty, blobChange.BlobId), ChangeKind.Update, new SyncVersion(0, download ? SyncSession.ServerVersion : SyncSession.ClientVersion), new SyncVersion(0, download ? SyncSession.ServerVersion : SyncSession.ClientVersion));
                change.WorkEstimate = 1;
                result.AddChange(change);
            }

            return new BlobChangeDataRetriever(IdFormats, blobChanges);
        }

        /// <summary>
        /// Rejects a client that the server lists as deprecated for this replica and device,
        /// logging before the throw. When the server database is not SQL Server Compact it also
        /// requires the device to be within the maximum sync period, throwing with true as the
        /// second argument and without logging. Only after these checks are the context stored and
        /// the batch state reset.
        /// </summary>
        public override void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext) {
            if (this is ClientSyncProvider) {
                if (SyncSession.ServerDataContext.DbClient.GetDeprecatedSyncClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId) != null) {
                    var ex = new DeprecatedSyncClientException(SyncSession.CurrentDeviceId, false);
                    Logger.Write(LogLevel.Error, ex.Message);
                    throw ex;
                }
                else {
                    if (SyncSession.ServerDataContext.DbClient is SqlCompactDbClient == false) {
                        if (!SyncSession.ServerDataContext.DbClient.IsWithinMaxSyncPeriod(SyncSession.CurrentDeviceId)) {
                            throw new DeprecatedSyncClientException(SyncSession.CurrentDeviceId, true);
                        }
                    }
                }
            }

            SyncSessionContext = syncSessionContext;

            SyncSession.ResetBatchState();
        }

        /// <summary>
        /// On cancellation or a reported status the transaction is ended here, which takes the
        /// rollback path; a successful session does not reach EndSyncTransaction from here. Blob
        /// cleanup runs either way, before the context is cleared.
        /// </summary>
        public override void EndSession(SyncSessionContext syncSessionContext) {
            if (syncSessionContext.IsCanceled() || syncSessionContext.SyncSessionStatus != null) {
                EndSyncTransaction(syncSessionContext);
            }

            BlobCleanup();

            SyncSessionContext = null;
        }

        /// <summary>
        /// Called once per batch for the batch size and this replica's knowledge, and the place
        /// where SyncSession advances to the next step or entity.
        /// </summary>
        public override void GetSyncBatchParameters(out uint batchSize, out SyncKnowledge knowledge) {
            // While a paged data list is pending the same entity continues: the step is not
            // advanced, no progress event fires and the existing knowledge is reused; 1000 matches
            // the Data-step size set below, so all pages share one size.
            if (SyncSession.CurrentDataBatchItems != null) {
                batchSize = 1000;
                knowledge = syncKnowledge;
                return;
            }

            SyncSession.StartNextBatch(this);

            // Entity name and UUID are only reported once the entity order is calculated and an
            // entity is current.
            if (SyncStepStarted != null) {
                var args = new DaldaViaSyncProgressEventArgs {
                    SyncStep = SyncSession.CurrentSyncStep,
                    EntityName = SyncSession.IsSyncEntityOrderCalculated && SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.Name : string.Empty,
                    EntityUuid = SyncSession.IsSyncEntityOrderCalculated && SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty
                };

                SyncStepStarted(this, args);
            }

            syncKnowledge = new SyncKnowledge(IdFormats, new SyncId(ReplicaId), CurrentVersion);

            if (SyncSession.CurrentSyncStep == SyncStep.Model) {
                //*---- use uint.MaxValue for models since we cannot skip any model elements
                batchSize = UInt32.MaxValue;
                BeginModelSyncBatch(syncKnowledge);
            }
            else {
                // Data batches are capped at 1000 items; deletes and blobs get uint.MaxValue, and
                // their creators never page, so each sends everything in one batch.
                batchSize = SyncSession.CurrentSyncStep == SyncStep.Data ? (uint)1000 : uint.MaxValue;
                BeginSyncBatch(SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty, syncKnowledge);
            }

            knowledge = syncKnowledge;
        }

        /// <summary>
        /// Returns the next batch of changes. A pending paged data list is served first, reusing
        /// syncKnowledge without rebuilding it or checking the partner. Otherwise knowledge is
        /// rebuilt, the partner's knowledge is mapped into it, and the current step picks the
        /// method that fills the batch.
        /// </summary>
        public override ChangeBatch GetChangeBatch(uint batchSize, SyncKnowledge destinationKnowledge, out Object changeDataRetriever) {
            if (SyncSession.CurrentDataBatchItems != null) {
                var result = new ChangeBatch(IdFormats, syncKnowledge, new ForgottenKnowledge());

                result.BeginUnorderedGroup();
                // Taken before the fill, so it counts this page too: with 2500 items at offset
                // 1000 it is 1500, of which this page takes 1000.
                var remainingEstimate = (uint)SyncSession.CurrentDataBatchItems.Length - SyncSession.CurrentBatchDataOffset;
                FillNextDataChangeBatch(batchSize, result, out changeDataRetriever);
                result.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                result.RemainingSessionWorkEstimate = remainingEstimate;
                result.EndUnorderedGroup(syncKnowledge, true);

                return result;
            }

            if (!VerifySyncPartnerReplicaId(destinationKnowledge.ReplicaId.GetGuidId()))
                throw new InvalidOperationException("Verification of the sync partner's replica id failed.");

            // Rebuilt from the current version and followed by the matching Begin hook, as in
            // GetSyncBatchParameters.
            syncKnowledge = new SyncKnowledge(IdFormats, new SyncId(ReplicaId), CurrentVersion);

            if (SyncSession.CurrentSyncStep == SyncStep.Model) {
                BeginModelSyncBatch(syncKnowledge);
            }
            else {
                BeginSyncBatch(SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty, syncKnowledge);
            }

            // Maps the destination's replica keys into the local knowledge so versions from both
            // sides can be compared within the batch.
            syncKnowledge.MapRemoteKnowledgeToLocal(destinationKnowledge);

            ChangeBatch result2 = new ChangeBatch(IdFormats, syncKnowledge, new ForgottenKnowledge());

            result2.BeginUnorderedGroup();

            switch (SyncSession.CurrentSyncStep) {
                case SyncStep.Model:
                    changeDataRetriever = CreateChangeBatchForModel(destinationKnowledge, result2);
                    result2.BatchWorkEstimate = (uint)((ModelElementChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result2.RemainingSessionWorkEstimate = result2.BatchWorkEstimate;
                    break;
                case SyncStep.Data:
                    changeDataRetriever = CreateChangeBatchForData(destinationKnowledge, result2, batchSize);
                    result2.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                    // For a paged list the remaining estimate is the full list length, so 2500
                    // items report 2500 on the first batch; a list that fit in one batch was
                    // already cleared by FillNextDataChangeBatch, and the batch count is used.
                    result2.RemainingSessionWorkEstimate = SyncSession.CurrentDataBatchItems != null ? (uint)SyncSession.CurrentDataBatchItems.Length : result2.BatchWorkEstimate;
                    break;
                case SyncStep.DataDeletes:
                    changeDataRetriever = CreateDeleteBatchForData(destinationKnowledge, result2);
                    result2.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result2.RemainingSessionWorkEstimate = result2.BatchWorkEstimate;
                    break;
                case SyncStep.Blob:
                    // The server provider passes true and lists queued downloads; the client
                    // provider passes false for uploads.
                    changeDataRetriever = CreateChangeBatchForBlobs(destinationKnowledge, result2, this is ServerSyncProvider);
                    result2.BatchWorkEstimate = (uint)((BlobChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result2.RemainingSessionWorkEstimate = result2.BatchWorkEstimate;
                    break;
                default:
                    throw new InvalidOperationException("Illegal sync step.");
            }

            result2.EndUnorderedGroup(syncKnowledge, true);

            // Only the blob step marks its batch as the last one.
            if (SyncSession.CurrentSyncStep == SyncStep.Blob) {
                result2.SetLastBatch();
            }

            return result2;
        }

        /// <summary>
        /// Moves up to batchSize items from CurrentDataBatchItems, starting at
        /// CurrentBatchDataOffset, into the batch as updates and hands the same records to a new
        /// retriever. When the offset reaches the list length, list and offset are cleared, which
        /// ends paging for GetSyncBatchParameters and GetChangeBatch. With no pending list it
        /// returns an empty retriever and adds nothing.
        /// </summary>
        public void FillNextDataChangeBatch(uint batchSize, ChangeBatch targetChangeBatch, out Object changeDataRetriever) {
            if (SyncSession.CurrentDataBatchItems != null) {
                var changes = new List<EntityObject>();
                // True only for the page that starts at offset 0.
                var isFirst = SyncSession.CurrentBatchDataOffset == 0;

                for (int i = 0; i < batchSize && SyncSession.CurrentBatchDataOffset < SyncSession.CurrentDataBatchItems.Length; i++) {
                    var c = SyncSession.CurrentDataBatchItems[(int)SyncSession.CurrentBatchDataOffset];
                    var change = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(c.Entity.ElementGuid, c.ObjectUuid), ChangeKind.Update, new SyncVersion(0, c.CreationVersion), new SyncVersion(0, c.LastUpdateVersion));
                    targetChangeBatch.AddChange(change);
                    changes.Add(SyncSession.CurrentDataBatchItems[(int)SyncSession.CurrentBatchDataOffset]);

                    SyncSession.CurrentBatchDataOffset++;
                }

                // An empty list is last at once: offset 0 equals length 0, so it is cleared and
                // isNotFirst is false.
                var isLast = SyncSession.CurrentBatchDataOffset == SyncSession.CurrentDataBatchItems.Length;
                // After any page that added items the offset is above 0, so this is true for every
                // such page.
                var isNotFirst = SyncSession.CurrentBatchDataOffset != 0;
                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, changes.ToArray(), isFirst, isLast, isNotFirst);

                if (isLast) {
                    SyncSession.CurrentBatchDataOffset = 0;
                    SyncSession.CurrentDataBatchItems = null;
                }
            }
            else {
                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }
        }

        /// <summary>
        /// Dispatches the incoming batch by the current step: Data and DataDeletes share one apply
        /// path, the model path gets its retriever untyped, and blobs go to ProcessBlobChangeBatch.
        /// Any failure is stored in SyncSession.Exception, logged with step, source, entity and
        /// transaction counts, and rethrown.
        /// </summary>
        public override void ProcessChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, Object changeDataRetriever, SyncCallbacks syncCallbacks, SyncSessionStatistics sessionStatistics) {
            try {
                switch (SyncSession.CurrentSyncStep) {
                    case SyncStep.Data:
                        ProcessDataChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    case SyncStep.DataDeletes:
                        ProcessDataChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    case SyncStep.Model:
                        ProcessModelChangeBatch(resolutionPolicy, sourceChanges, changeDataRetriever, syncKnowledge);
                        break;
                    case SyncStep.Blob:
                        ProcessBlobChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown sync step");
                }
            }
            catch (Exception exception) {
                SyncSession.Exception = exception;

                // The state description reads members that may be null after a failure, hence the
                // checks; if building it still throws, the original exception is logged without
                // it, the logging error at a lower level, and the rethrow below still runs.
                try {
                    var stateDescription = new StringBuilder();
                    stateDescription.AppendFormat("CurrentSyncStep: {0}\r\nCurrentSyncSource: {1}\r\n", SyncSession.CurrentSyncStep, SyncSession.CurrentSyncSource);

                    if (SyncSession.SyncEntities != null && SyncSession.CurrentSyncEntity != null && SyncSession.CurrentSyncEntity.Entity != null) {
                        stateDescription.AppendFormat("CurrentSyncEntity: {0}\r\n", SyncSession.CurrentSyncEntity.Entity.Name);
                    }
                    if (SyncSession.ClientDataContext != null && SyncSession.ClientDataContext.DbClient != null) {
                        stateDescription.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);
                    }
                    if (SyncSession.ServerDataContext != null && SyncSession.ServerDataContext.DbClient != null) {
                        stateDescription.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);
                    }

                    Logger.Write(LogLevel.Error, exception, "ProcessChangeBatch failed.\r\n{0}", stateDescription.ToString());
                }
                catch (Exception ex) {
                    Logger.Write(LogLevel.Error, exception, "ProcessChangeBatch failed.");
                    Logger.Write(LogLevel.MinimalVerbosity, ex, "Internal logging error.");
                }
                // A bare throw keeps the original stack trace for the Sync Framework caller.
                throw;
            }
        }

        /// <summary>
        /// Runs body against the database of the side receiving data, the server when the client is
        /// the source and the client otherwise, with that side's own definition of the current
        /// entity looked up by name. When that side's model has no entity of that name, body is not
        /// called. CurrentSyncEntity must be set, as it is read without a null check.
        /// </summary>
        internal void ExecuteOnDbClient(Action<DbClient, ModelEntityBase> body) {
            ModelEntityBase element = null;

            if (SyncSession.CurrentSyncSource == PartnerType.Client) {
                if (SyncSession.ServerDataContext.Model.Entities.TryGetValue(SyncSession.CurrentSyncEntity.Entity.Name, out element)) {
                    body(SyncSession.ServerDataContext.DbClient, element);
                }
            }
            else {
                if (SyncSession.ClientDataContext.Model.Entities.TryGetValue(SyncSession.CurrentSyncEntity.Entity.Name, out element)) {
                    body(SyncSession.ClientDataContext.DbClient, element);
                }
            }
        }
    }
}
