/*
 * Implements the shared part of a Microsoft Sync Framework KnowledgeSyncProvider for the client
 * and server sides of a DaldaVia sync. Subclasses supply reading and applying through abstract
 * hooks. A SyncSession passed in at construction holds the current step (Model, DataUpdate,
 * DataDelete, Blobs), the current entity, both data contexts, the versions and the paging state
 * for large data batches. GetSyncBatchParameters advances the session to its next batch,
 * GetChangeBatch enumerates changes for that step, and ProcessChangeBatch sends incoming changes
 * to the apply method for that step. BeginSyncTransaction and EndSyncTransaction wrap each side's
 * work in a transaction; on a successful download the client side also writes anchors, runs dead
 * cleanup and registers the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Synchronization;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage;
using System.Linq;
using DaldaVia.Data.DataModel;
using System.Globalization;
using DaldaVia.Common;
using System.Data.Common;


namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// SyncProvider for synchronization between client and server
    /// </summary>
    internal abstract class SyncProviderBase : KnowledgeSyncProvider
    {
        #region members

        /// <summary>
        /// Fixed-length id formats built once in the constructor by CreateSyncIdFormatGroup and
        /// exposed through IdFormats. Every ChangeBatch and ItemChange in this class is built with
        /// this group, so ids from any step share the same sizes.
        /// </summary>
        private SyncIdFormatGroup syncIdFormatGroup;
        /// <summary>
        /// Knowledge for the batch in progress. It is rebuilt from ReplicaId and CurrentVersion
        /// when a new batch starts in GetSyncBatchParameters or GetChangeBatch. While a paged data
        /// batch is still being served it is reused unchanged, so every page of one entity carries
        /// the same knowledge as the first page.
        /// </summary>
        private SyncKnowledge syncKnowledge;

        #endregion

        #region events

        /// <summary>
        /// Raised when GetSyncBatchParameters starts a new batch and before each cleanup step. It
        /// carries the SyncStep and, for entity steps, the entity name and uuid; cleanup steps send
        /// an empty name and Guid.Empty.
        /// </summary>
        public event EventHandler<DaldaViaSyncProgressEventArgs> SyncStepStarted;

        #endregion

        #region properties

        /// <summary>
        /// The id formats used by this provider.
        /// </summary>
        public override SyncIdFormatGroup IdFormats
        {
            get { return syncIdFormatGroup; }
        }

        /// <summary>
        /// Set in BeginSession and cleared in EndSession. ProcessBlobChangeBatch hands it to the
        /// change applier, so it only holds a value between those two calls.
        /// </summary>
        public SyncSessionContext SyncSessionContext { get; private set; }

        /// <summary>
        /// Shared session state given to the constructor. The step, entity, data contexts,
        /// versions, anchor lists and batch paging fields used throughout the class are all read
        /// from or written to this object.
        /// </summary>
        public SyncSession SyncSession { get; private set; }

        /// <summary>
        /// The current version of the provider.
        /// </summary>
        protected ulong CurrentVersion { get; set; }

        /// <summary>
        /// The replica id of this provider.
        /// </summary>
        protected Guid ReplicaId { get; set; }

        #endregion

        #region helper methods

        /// <summary>
        /// Creates a new SyncIdFormatGroup that will be used thoroughly in DaldaVia.
        /// </summary>
        /// <returns></returns>
        public static SyncIdFormatGroup CreateSyncIdFormatGroup()
        {
            // Replica ids are 16 bytes, the size of the Guid wrapped in SyncId for ReplicaId. Item
            // ids are 32 bytes, which holds two 16-byte Guids; every item id here is built by
            // DaldaViaSyncId.Create from two Guids, an entity or type uuid plus an object uuid.
            SyncIdFormatGroup syncIdFormatGroup = new SyncIdFormatGroup();
            syncIdFormatGroup.ReplicaIdFormat.IsVariableLength = false;
            syncIdFormatGroup.ReplicaIdFormat.Length = 16;
            syncIdFormatGroup.ItemIdFormat.IsVariableLength = false;
            syncIdFormatGroup.ItemIdFormat.Length = 32;

            return syncIdFormatGroup;
        }

        /// <summary>
        /// Starts a data transaction depending on the UseTransactions flag.
        /// </summary>
        internal void BeginSyncTransaction()
        {
            // When the session does not use transactions nothing happens here. EndSyncTransaction
            // then also skips commit, rollback, anchors, dead cleanup and client registration.
            if (SyncSession.UseTransactions)
            {
                // Each provider opens a transaction only on its own store: the client provider on
                // the client context and the server provider on the server context.
                if (this is ClientSyncProvider)
                {
                    SyncSession.ClientDataContext.DbClient.BeginTransaction();
                }
                else
                {
                    // The server records the attempt for this replica and device before
                    // BeginTransaction, so the call is made outside the transaction this method
                    // opens.
                    SyncSession.ServerDataContext.DbClient.UpdateLastSyncAttempt(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId);
                    SyncSession.ServerDataContext.DbClient.BeginTransaction();
                }
            }
        }

        /// <summary>
        /// Commits and ends a data transaction depending on the UseTransactions flag.
        /// </summary>
        internal void EndSyncTransaction(SyncSessionContext syncSessionContext)
        {
            // Writes the client registration to one context with the attempt start time of this
            // session. It calls RegisterClient when no active sync client existed before this
            // sync, and otherwise UpdateClient with the success flag true.
            Action<DataContext, bool> registerClient = (context, isInitial) =>
            {
                if (isInitial)
                    context.DbClient.RegisterClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted);
                else
                    context.DbClient.UpdateClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted, true);
            };

            // Evaluated once and reused by both log delegates and every branch below.
            var thisIsClientSyncProvider = this is ClientSyncProvider;

            // Passed as a delegate, so the message and the transaction counts are only built when
            // the logger invokes it for SYNC output.
            Logger.Write(LogLevel.SYNC, () =>
            {
                StringBuilder sb = new StringBuilder("Before EndSyncTransaction:\r\n");
                sb.AppendFormat("IsClientSyncProvider: {0}\r\n", thisIsClientSyncProvider);
                sb.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);
                sb.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);
                return sb.ToString();
            });

            // Commit, rollback, anchors, cleanup and registration all depend on the transaction
            // flag.
            if (SyncSession.UseTransactions)
            {
                // Success means the session was not canceled and has no error status. Any other
                // state takes the rollback branch.
                if (!syncSessionContext.IsCanceled() && syncSessionContext.SyncSessionStatus == null)
                {
                    if (thisIsClientSyncProvider)
                    {
                        // The client provider finishes only when it was the receiving side, that
                        // is when the source is not the client. For example, in a download from
                        // the server the client writes anchors, commits, runs both dead cleanups
                        // and then registers itself.
                        if (SyncSession.CurrentSyncSource != PartnerType.Client)
                        {
                            // Looked up before registration, so the same null test decides between
                            // first registration and update on both contexts below.
                            SyncClient syncClient = thisIsClientSyncProvider ? SyncSession.ClientDataContext.DbClient.GetActiveSyncClient(SyncSession.CurrentDeviceId) : SyncSession.ServerDataContext.DbClient.GetActiveSyncClient(SyncSession.CurrentDeviceId);

                            // Stores the server version as the last received anchor for each entry
                            // gathered during the session. This runs on the client store before
                            // its commit, so the anchors are written before the received data is
                            // committed.
                            SyncSession.LastReceivedAnchorList.ForEach(e => { SyncSession.ClientDataContext.DbClient.SetLastReceivedAnchor(SyncSession.ServerVersion, e); });
                            SyncSession.ClientDataContext.DbClient.TryCommitTransaction();

                            // Cleanup and registration come after the client commit. The client
                            // cleanup uses the client store and the server cleanup uses the server
                            // store.
                            DoDeadCleanupClient();
                            DoDeadCleanupServer();


                            // The server context is registered first, then the client context.
                            // Both get the same register-or-update choice because syncClient was
                            // read once.
                            registerClient(SyncSession.ServerDataContext, syncClient == null);
                            registerClient(SyncSession.ClientDataContext, syncClient == null);
                        }
                    }
                    else
                    {
                        // The server provider finishes only when it received data, that is when
                        // the source is not the server. The successful upload is recorded before
                        // the commit is tried.
                        if (SyncSession.CurrentSyncSource != PartnerType.Server)
                        {
                            SyncSession.ServerDataContext.DbClient.UpdateLastSuccessfulUpload(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId);

                            if (SyncSession.ServerDataContext.DbClient.TryCommitTransaction())
                            {
                                // Sent anchors are written to the client store with the client
                                // version only when the server commit succeeds. A failed commit
                                // leaves the last sent anchors as they were.
                                SyncSession.LastSentAnchorQueue.ForEach(e => { SyncSession.ClientDataContext.DbClient.SetLastSentAnchor(SyncSession.ClientVersion, e); });
                            }
                        }
                    }
                }
                else
                {
                    // On cancel or error each provider rolls back only its own store. The client
                    // also updates its registration with success false and the attempt start time.
                    if (thisIsClientSyncProvider)
                    {
                        SyncSession.ClientDataContext.DbClient.TryRollbackTransaction();
                        SyncSession.ClientDataContext.DbClient.UpdateClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId, SyncSession.SyncAttemptStarted, false);

                        // The status is null when the session was only canceled, hence the
                        // null-conditional access. string.Format then writes empty text for the
                        // message and the stack trace.
                        Logger.Write(LogLevel.ERROR, string.Format("An exception occurred during sync on the client: {0}\n\n{1}", syncSessionContext.SyncSessionStatus?.Message, syncSessionContext.SyncSessionStatus?.StackTrace));
                    }
                    else
                    {
                        SyncSession.ServerDataContext.DbClient.TryRollbackTransaction();

                        Logger.Write(LogLevel.ERROR, string.Format("An exception occurred during sync on the server: {0}\n\n{1}", syncSessionContext.SyncSessionStatus?.Message, syncSessionContext.SyncSessionStatus?.StackTrace));
                    }
                }
            }

            // Logged after the commit or rollback so the transaction counts can be compared with
            // the ones logged before.
            Logger.Write(LogLevel.SYNC, () =>
            {
                StringBuilder sb = new StringBuilder("After EndSyncTransaction:\r\n");
                sb.AppendFormat("IsClientSyncProvider: {0}\r\n", thisIsClientSyncProvider);
                sb.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);
                sb.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);
                return sb.ToString();
            });
        }

        #endregion

        #region general sync methods

        public override void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext)
        {
            // Before the client provider takes part, the server store is checked. A device marked
            // deprecated for this replica raises DeprecatedSyncClientException with
            // implicitTimeout false, and the error is logged first. On a store that is not a
            // SqlCompactDbClient, a device outside the maximum sync period raises it with
            // implicitTimeout true. Either throw leaves SyncSessionContext unset and the batch
            // state not reset.
            if (this is ClientSyncProvider)
            {
                if (SyncSession.ServerDataContext.DbClient.GetDeprecatedSyncClient(SyncSession.ClientReplicaId, SyncSession.CurrentDeviceId) != null)
                {
                    DeprecatedSyncClientException exception = new DeprecatedSyncClientException(SyncSession.CurrentDeviceId, implicitTimeout: false);
                    Logger.Write(LogLevel.ERROR, exception.Message);

                    throw exception;
                }
                else if (!(SyncSession.ServerDataContext.DbClient is SqlCompactDbClient) && !(SyncSession.ServerDataContext.DbClient.IsWithinMaxSyncPeriod(SyncSession.CurrentDeviceId)))
                {
                    throw new DeprecatedSyncClientException(SyncSession.CurrentDeviceId, implicitTimeout: true);
                }
            }

            // The context is kept for ProcessBlobChangeBatch, and the batch state is reset so
            // paging starts fresh for this session.
            SyncSessionContext = syncSessionContext;
            SyncSession.ResetBatchState();
        }

        public override void EndSession(SyncSessionContext syncSessionContext)
        {
            // EndSyncTransaction is called here only for a canceled or failed session, so here it
            // always takes its rollback branch.
            if (syncSessionContext.IsCanceled() || syncSessionContext.SyncSessionStatus != null)
                EndSyncTransaction(syncSessionContext);

            // Blob cleanup runs on this provider's own store at every session end, success or not.
            // The context is cleared afterwards.
            BlobCleanup();
            SyncSessionContext = null;
        }

        public override void GetSyncBatchParameters(out uint batchSize, out SyncKnowledge knowledge)
        {
            // While a paged data batch still has items left, the session is not advanced. The same
            // knowledge is returned with a batch size of 1000, so the next GetChangeBatch serves
            // the next page.
            if (SyncSession.CurrentDataBatchItems != null)
            {
                batchSize = 1000;
                knowledge = syncKnowledge;
                return;
            }

            // Moves the session to its next step or entity. The step and entity read below are the
            // new ones.
            SyncSession.StartNextBatch(this);

            if (SyncStepStarted != null)
            {
                DaldaViaSyncProgressEventArgs eventArgs = new DaldaViaSyncProgressEventArgs();
                eventArgs.SyncStep = SyncSession.CurrentSyncStep;
                // The entity name and uuid are only reported once the entity order is calculated
                // and an entity is current; otherwise empty values are sent.
                eventArgs.EntityName = SyncSession.IsSyncEntityOrderCalculated && SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.Name : string.Empty;
                eventArgs.EntityUuid = SyncSession.IsSyncEntityOrderCalculated && SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty;

                SyncStepStarted(this, eventArgs);
            }

            syncKnowledge = new SyncKnowledge(IdFormats, new SyncId(ReplicaId), CurrentVersion);

            // The Model step begins its batch without an entity. Other steps pass the current
            // entity's uuid, or Guid.Empty when no entity is current.
            if (SyncSession.CurrentSyncStep == SyncStep.Model)
            {
                batchSize = uint.MaxValue; //used by client to determine number of uploaded items. Necessary, because model cannot be synced in a batch
                BeginModelSyncBatch(syncKnowledge);
            }
            else
            {
                // DataUpdate asks for 1000 items per batch. Other steps pass -1, which the cast
                // turns into uint.MaxValue (4294967295) in the default unchecked context, so
                // DataDelete and Blobs are never split.
                batchSize = (uint)(SyncSession.CurrentSyncStep == SyncStep.DataUpdate ? 1000 : -1); //used by client to determine number of uploaded items
                BeginSyncBatch(
                    SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty,
                    syncKnowledge);
            }

            knowledge = syncKnowledge;
        }

        public override ChangeBatch GetChangeBatch(uint batchSize, SyncKnowledge destinationKnowledge, out object changeDataRetriever)
        {
            // This is the continuation of a paged data update. The partner replica is not verified
            // again and no new knowledge is built; the next page is taken from
            // CurrentBatchDataOffset.
            if (SyncSession.CurrentDataBatchItems != null)
            {
                ChangeBatch changeBatch = new ChangeBatch(IdFormats, syncKnowledge, new ForgottenKnowledge());
                changeBatch.BeginUnorderedGroup();
                // The remaining work is measured before this page is filled, so it includes the
                // items of this page. For example, 2500 items at offset 1000 give 1500, of which
                // this call takes up to batchSize.
                uint remainingWorkEstimate = (uint)SyncSession.CurrentDataBatchItems.Length - SyncSession.CurrentBatchDataOffset;

                FillNextDataChangeBatch(batchSize, changeBatch, out changeDataRetriever);
                // The batch work is the number of items actually taken, which is less than
                // batchSize on the final page.
                changeBatch.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                changeBatch.RemainingSessionWorkEstimate = remainingWorkEstimate;

                changeBatch.EndUnorderedGroup(syncKnowledge, true);

                return changeBatch;
            }

            // The partner replica is checked only on the first page of a batch. The base check
            // always passes, and an override that returns false ends the sync with this exception.
            if (!VerifySyncPartnerReplicaId(destinationKnowledge.ReplicaId.GetGuidId()))
                throw new InvalidOperationException("Verification of the sync partner's replica id failed.");

            // Knowledge is rebuilt and the batch begun again from this provider's current version.
            // It is then aligned with the destination knowledge by MapRemoteKnowledgeToLocal
            // before the changes are listed against it.
            syncKnowledge = new SyncKnowledge(IdFormats, new SyncId(ReplicaId), CurrentVersion);
            if (SyncSession.CurrentSyncStep == SyncStep.Model)
            {
                BeginModelSyncBatch(syncKnowledge);
            }
            else
            {
                BeginSyncBatch(
                    SyncSession.CurrentSyncEntity != null ? SyncSession.CurrentSyncEntity.Entity.ElementGuid : Guid.Empty,
                    syncKnowledge);
            }

            syncKnowledge.MapRemoteKnowledgeToLocal(destinationKnowledge);

            ChangeBatch result = new ChangeBatch(IdFormats, syncKnowledge, new ForgottenKnowledge());
            result.BeginUnorderedGroup();

            switch (SyncSession.CurrentSyncStep)
            {
                case SyncStep.Model:
                    // The whole model travels in one batch: deletes of model elements first, then
                    // updates.
                    changeDataRetriever = CreateChangeBatchForModel(destinationKnowledge, result);

                    result.BatchWorkEstimate = (uint)((ModelElementChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result.RemainingSessionWorkEstimate = result.BatchWorkEstimate; //The model syncs within one batch, so this can be skipped

                    break;
                case SyncStep.DataUpdate:
                    changeDataRetriever = CreateChangeBatchForData(destinationKnowledge, result, batchSize);

                    result.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                    // When the data needed paging, CurrentDataBatchItems is still set and its full
                    // length is the remaining estimate. When everything fit on one page it has
                    // already been cleared, and the page count is used instead. Example: 2500
                    // items with batchSize 1000 give a batch estimate of 1000 and a remaining
                    // estimate of 2500.
                    result.RemainingSessionWorkEstimate = SyncSession.CurrentDataBatchItems != null ? (uint)SyncSession.CurrentDataBatchItems.Length : result.BatchWorkEstimate;

                    break;
                case SyncStep.DataDelete:
                    changeDataRetriever = CreateDeleteBatchForData(destinationKnowledge, result);

                    result.BatchWorkEstimate = (uint)((EntityObjectChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result.RemainingSessionWorkEstimate = result.BatchWorkEstimate; //DataDelete is synced in one batch

                    break;
                case SyncStep.Blobs:
                    // The server provider reads the download direction of the fetch queue and the
                    // client provider the upload direction. Both read from the client store.
                    changeDataRetriever = CreateChangeBatchForBlobs(destinationKnowledge, result, this is ServerSyncProvider);

                    result.BatchWorkEstimate = (uint)((BlobChangeDataRetriever)changeDataRetriever).Changes.Count;
                    result.RemainingSessionWorkEstimate = result.BatchWorkEstimate; //Blob sync occurs in one batch

                    break;
                default:
                    throw new InvalidOperationException("Illegal sync step.");
            }

            result.EndUnorderedGroup(syncKnowledge, true);
            if (SyncSession.CurrentSyncStep == SyncStep.Blobs)
                result.SetLastBatch(); //this makes each blob sync step its own session

            return result;
        }

        /// <summary>
        /// Takes up to batchSize items from CurrentDataBatchItems starting at
        /// CurrentBatchDataOffset, adds one update ItemChange per item to the target batch and
        /// advances the offset. The retriever gets the taken objects plus firstBatch (the offset
        /// started at 0) and lastBatch (the offset reached the end). On the last page the paging
        /// state is cleared, which is how GetSyncBatchParameters and GetChangeBatch know to move
        /// on. Example: 2500 items with batchSize 1000 give pages of 1000, 1000 and 500, with the
        /// offset at 1000, 2000, then reset.
        /// </summary>
        public void FillNextDataChangeBatch(uint batchSize, ChangeBatch targetChangeBatch, out object changeDataRetriever)
        {
            if (SyncSession.CurrentDataBatchItems != null)
            {
                List<EntityObject> entityList = new List<EntityObject>();

                bool firstBatch = SyncSession.CurrentBatchDataOffset == 0;

                for (int i = 0; i < batchSize && SyncSession.CurrentBatchDataOffset < SyncSession.CurrentDataBatchItems.Length; i++)
                {
                    EntityObject entityObject = SyncSession.CurrentDataBatchItems[SyncSession.CurrentBatchDataOffset];
                    // The item id joins the entity uuid and the object uuid. Both versions use
                    // replica key 0 with the stored creation and last update versions as tick
                    // counts.
                    ItemChange itemChange = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(entityObject.Entity.ElementGuid, entityObject.ObjectUuid), ChangeKind.Update,
                        new SyncVersion(0, entityObject.CreationVersion), new SyncVersion(0, entityObject.LastUpdateVersion));
                    targetChangeBatch.AddChange(itemChange);

                    entityList.Add(SyncSession.CurrentDataBatchItems[SyncSession.CurrentBatchDataOffset]);
                    SyncSession.CurrentBatchDataOffset++;
                }

                bool lastBatch = SyncSession.CurrentBatchDataOffset == SyncSession.CurrentDataBatchItems.Length;
                // Computed after the offset advanced and before the reset below. It is false only
                // when no item was taken, as with an empty change array, where firstBatch and
                // lastBatch are both true.
                bool moreToCome = SyncSession.CurrentBatchDataOffset != 0;

                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, entityList.ToArray(), firstBatch, lastBatch, moreToCome);

                // Clearing CurrentDataBatchItems ends paging for this entity; the next
                // GetSyncBatchParameters call then advances the session.
                if (lastBatch)
                {
                    SyncSession.CurrentBatchDataOffset = 0;
                    SyncSession.CurrentDataBatchItems = null;
                }
            }
            else
            {
                //no work left in this batch
                changeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }
        }

        /// <summary>
        /// DataUpdate and DataDelete both go through ProcessDataChangeBatch, while the model path
        /// gets the retriever untyped. Any failure is stored on SyncSession.Exception, logged with
        /// the step, source, entity and transaction counts, and rethrown to the Sync Framework.
        /// </summary>
        public override void ProcessChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncCallbacks syncCallbacks, SyncSessionStatistics sessionStatistics)
        {
            try
            {
                switch (SyncSession.CurrentSyncStep)
                {
                    case SyncStep.DataUpdate:
                        ProcessDataChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    case SyncStep.DataDelete:
                        ProcessDataChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    case SyncStep.Model:
                        ProcessModelChangeBatch(resolutionPolicy, sourceChanges, changeDataRetriever, syncKnowledge);
                        break;
                    case SyncStep.Blobs:
                        ProcessBlobChangeBatch(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, syncKnowledge, syncCallbacks);
                        break;
                    default:
                        throw new InvalidOperationException("Unknown sync step");
                }
            }
            catch (Exception ex)
            {
                // Stored before logging, so the session keeps the error even if building the
                // diagnostics fails.
                SyncSession.Exception = ex;

                // Session parts may be unset when the failure happened, so each part is
                // null-checked. If building the message throws anyway, the original error is still
                // logged with a short text and the logging failure is logged as FATAL.
                try
                {
                    StringBuilder debugInfoStringBuilder = new StringBuilder();
                    debugInfoStringBuilder.AppendFormat("CurrentSyncStep: {0}\r\nCurrentSyncSource: {1}\r\n", SyncSession.CurrentSyncStep, SyncSession.CurrentSyncSource);

                    if (SyncSession.SyncEntities != null && SyncSession.CurrentSyncEntity != null && SyncSession.CurrentSyncEntity.Entity != null)
                        debugInfoStringBuilder.AppendFormat("CurrentSyncEntity: {0}\r\n", SyncSession.CurrentSyncEntity.Entity.Name);

                    if (SyncSession.ClientDataContext != null && SyncSession.ClientDataContext.DbClient != null)
                        debugInfoStringBuilder.AppendFormat("Client Transactions: {0}\r\n", SyncSession.ClientDataContext.DbClient.TransactionCount);

                    if (SyncSession.ServerDataContext != null && SyncSession.ServerDataContext.DbClient != null)
                        debugInfoStringBuilder.AppendFormat("Server Transactions: {0}\r\n", SyncSession.ServerDataContext.DbClient.TransactionCount);


                    Logger.Write(LogLevel.ERROR, ex, "ProcessChangeBatch failed.\r\n{0}", new object[] { debugInfoStringBuilder.ToString() });

                }
                catch (Exception loggingException)
                {
                    Logger.Write(LogLevel.ERROR, ex, "ProcessChangeBatch failed.");
                    Logger.Write(LogLevel.FATAL, loggingException, "Internal logging error.");
                }

                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Applies the source ChangeBatch to this provider's data store
        /// </summary>
        /// <param name="resolutionPolicy"></param>
        /// <param name="sourceChanges"></param>
        /// <param name="changeDataRetriever"></param>
        /// <param name="knowledge"></param>
        /// <param name="syncCallbacks"></param>
        protected abstract void ProcessDataChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks);

        /// <summary>
        /// Reports a blob cleanup step through SyncStepStarted, then runs DoBlobCleanup on this
        /// provider's own store: the client store for the client provider, the server store
        /// otherwise.
        /// </summary>
        private void BlobCleanup()
        {
            Action<SyncProviderBase, SyncStep> updateUI = (provider, syncStep) =>
            {
                if (provider.SyncStepStarted != null)
                {
                    DaldaViaSyncProgressEventArgs eventArgs = new DaldaViaSyncProgressEventArgs();
                    eventArgs.EntityName = string.Empty;
                    eventArgs.EntityUuid = Guid.Empty;
                    eventArgs.SyncStep = syncStep;

                    provider.SyncStepStarted(this, eventArgs);
                }
            };

            if (this is ClientSyncProvider)
            {
                updateUI(this, SyncStep.BlobCleanupClient);
                SyncSession.ClientDataContext.DbClient.DoBlobCleanup();
            }
            else
            {
                updateUI(this, SyncStep.BlobCleanupServer);
                SyncSession.ServerDataContext.DbClient.DoBlobCleanup();
            }
        }

        /// <summary>
        /// Reports the client dead cleanup step, then runs DoDeadCleanup on the client store with
        /// the date that store returns from GetLastSuccessfulSyncDateOverAllClients. The count is
        /// logged even when it is zero.
        /// </summary>
        private void DoDeadCleanupClient()
        {
            Action<SyncProviderBase, SyncStep> updateUI = (provider, syncStep) =>
            {
                if (provider.SyncStepStarted != null)
                {
                    DaldaViaSyncProgressEventArgs eventArgs = new DaldaViaSyncProgressEventArgs();
                    eventArgs.EntityName = string.Empty;
                    eventArgs.EntityUuid = Guid.Empty;
                    eventArgs.SyncStep = syncStep;

                    provider.SyncStepStarted(this, eventArgs);
                }
            };

            updateUI(this, SyncStep.DeadCleanupClient);
            int deadCleanupResult = SyncSession.ClientDataContext.DbClient.DoDeadCleanup(SyncSession.ClientDataContext.DbClient.GetLastSuccessfulSyncDateOverAllClients(), false);
            Logger.Write(LogLevel.INFO, string.Format(CultureInfo.InvariantCulture, "{0} deads have been cleaned up!", deadCleanupResult));
        }

        /// <summary>
        /// Do dead cleanup on the server database.
        /// </summary>
        private void DoDeadCleanupServer()
        {
            Action<SyncProviderBase, SyncStep> updateUI = (provider, syncStep) =>
            {
                if (provider.SyncStepStarted != null)
                {
                    DaldaViaSyncProgressEventArgs eventArgs = new DaldaViaSyncProgressEventArgs();
                    eventArgs.EntityName = string.Empty;
                    eventArgs.EntityUuid = Guid.Empty;
                    eventArgs.SyncStep = syncStep;

                    provider.SyncStepStarted(this, eventArgs);
                }
            };

            updateUI(this, SyncStep.DeadCleanupServer);
            // The first pass on the server store uses the date from the same store, and its count
            // is logged only when something was removed.
            DateTime? lastSuccessfulSync = SyncSession.ServerDataContext.DbClient.GetLastSuccessfulSyncDateOverAllClients();
            int deadCleanupResult = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(lastSuccessfulSync, false);
            if (deadCleanupResult > 0)
            {
                Logger.Write(LogLevel.INFO, string.Format(CultureInfo.InvariantCulture, "{0} deads have been cleaned up!", deadCleanupResult));
            }

            // The second pass depends on the server store type: a SqlCompactDbClient store removes
            // deads older than MaxPeriodWithoutSync days, and any other store calls DoDeadCleanup
            // with no date and the flag true.
            if (SyncSession.ServerDataContext.DbClient is SqlCompactDbClient)
            {
                var syncConfig = SyncSession.ServerDataContext.DbClient.GetSyncConfig(null);

                //On the mobile device, remove all dead records older than the maximum sync period.
                if (syncConfig != null && syncConfig.MaxPeriodWithoutSync != null && syncConfig.MaxPeriodWithoutSync != null)
                {
                    // Example: MaxPeriodWithoutSync of 30 gives DateTime.Now.AddDays(-30), so
                    // deads older than 30 days before now are removed.
                    deadCleanupResult = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(DateTime.Now.AddDays(syncConfig.MaxPeriodWithoutSync * -1 ?? 0), false);

                    Logger.Write(LogLevel.INFO, string.Format(CultureInfo.InvariantCulture, "{0} deads that are older than {1} have been cleaned up!", deadCleanupResult, syncConfig.MaxPeriodWithoutSync));
                }
            }
            else
            {
                //On the server, remove all dead records older than the maximum sync period.
                deadCleanupResult = SyncSession.ServerDataContext.DbClient.DoDeadCleanup(null, true);
                if (deadCleanupResult > 0)
                {
                    Logger.Write(LogLevel.INFO, string.Format(CultureInfo.InvariantCulture, "{0} deads that are older than the maximum sync period have been cleaned up!", deadCleanupResult));
                }
            }
        }

        /// <summary>
        /// Applies the source ChangeBatch to this provider's data store
        /// </summary>
        /// <param name="resolutionPolicy"></param>
        /// <param name="sourceChanges"></param>
        /// <param name="changeDataRetriever"></param>
        /// <param name="knowledge"></param>
        /// <param name="syncCallbacks"></param>
        private void ProcessBlobChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge knowledge, SyncCallbacks syncCallbacks)
        {
            // The blob applier is told which partner the blobs come from: Server when the client
            // applies them, Client when the server applies them.
            NotifyingChangeApplier notifyingChangeApplier = new NotifyingChangeApplier(IdFormats);
            BlobChangeApplier blobChangeApplier = new BlobChangeApplier(SyncSession, this is ClientSyncProvider ? PartnerType.Server : PartnerType.Client, IdFormats);

            // Each incoming item is presented as unknown locally, with unknown versions, so the
            // applier treats every blob as new to this replica.
            var changingItemChanges = sourceChanges.Select(c =>
            {
                return new ItemChange(IdFormats, new SyncId(ReplicaId),
                    c.ItemId, ChangeKind.UnknownItem, SyncVersion.UnknownVersion, SyncVersion.UnknownVersion);
            });

            notifyingChangeApplier.ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, changingItemChanges, knowledge, new ForgottenKnowledge(), blobChangeApplier, SyncSessionContext, syncCallbacks);
            // FinishChanges is called after ApplyChanges has handed every change to the blob
            // applier.
            blobChangeApplier.FinishChanges();
        }

        /// <summary>
        /// Only an entity with ModelAndData or DataOnly sync behaviour, or DataUploadOnly when the
        /// client is the sender, and with Full persistence produces data. Its full change list is
        /// loaded into the session paging state and the first page goes into result. Any other
        /// entity yields an empty retriever whose flags mark it as first and last.
        /// </summary>
        private EntityObjectChangeDataRetriever CreateChangeBatchForData(SyncKnowledge destinationKnowledge, ChangeBatch result, uint batchSize)
        {
            EntityObjectChangeDataRetriever entityObjChangeDataRetriever = null;

            if (SyncSession.CurrentSyncEntity != null && (SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.ModelAndData || SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.DataOnly || (this is ClientSyncProvider && SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.DataUploadOnly)) &&
                SyncSession.CurrentSyncEntity.Entity.PersistBehavior == PersistBehavior.Full)
            {
                // ToArray reads the changes once, so later pages index into the same array by
                // offset.
                var changes = GetDataChanges(destinationKnowledge.ReplicaId.GetGuidId(), SyncSession.CurrentSyncEntity.Entity).ToArray();

                SyncSession.CurrentDataBatchItems = changes;
                SyncSession.CurrentBatchDataOffset = 0;

                FillNextDataChangeBatch(batchSize, result, out var changeDataRetriever);
                entityObjChangeDataRetriever = (EntityObjectChangeDataRetriever)changeDataRetriever;
            }
            else
            {
                entityObjChangeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }

            return entityObjChangeDataRetriever;
        }

        /// <summary>
        /// Deletes go in a single batch, and only for ModelAndData or DataOnly entities with Full
        /// persistence outside the initial sync. DataUploadOnly entities therefore send no deletes.
        /// </summary>
        private EntityObjectChangeDataRetriever CreateDeleteBatchForData(SyncKnowledge destinationKnowledge, ChangeBatch result)
        {
            EntityObjectChangeDataRetriever entityObjChangeDataRetriever = null;

            if (SyncSession.CurrentSyncEntity != null && (SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.ModelAndData || SyncSession.CurrentSyncEntity.Entity.SyncBehavior == SyncContent.DataOnly) 
                                                      && SyncSession.CurrentSyncEntity.Entity.PersistBehavior == PersistBehavior.Full && !SyncSession.IsInitialSync)
            {
                IEnumerable<EntityObject> deads = GetDataDeletes(destinationKnowledge.ReplicaId.GetGuidId(), SyncSession.CurrentSyncEntity.Entity);
                foreach (var dead in deads)
                {
                    // A dead record keeps the deleted object's entity uuid in its DeadEntity
                    // relation, and together with the object uuid this forms the item id of the
                    // delete.
                    ItemChange itemChange = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(dead.RelationIdentifiers["DeadEntity"].Value, dead.ObjectUuid), ChangeKind.Deleted,
                        new SyncVersion(0, dead.CreationVersion), new SyncVersion(0, dead.LastUpdateVersion));
                    itemChange.WorkEstimate = 1;
                    result.AddChange(itemChange);
                }

                entityObjChangeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, deads, true, true, true);
            }
            else
            {
                entityObjChangeDataRetriever = new EntityObjectChangeDataRetriever(IdFormats, null, true, true, false);
            }

            return entityObjChangeDataRetriever;
        }

        /// <summary>
        /// Builds the single model batch, each item with a work estimate of 1. Deletes of meta
        /// objects use their DeadEntity uuid. Updates use the uuid that GetModel gives for the
        /// element's type, plus the element's own uuid.
        /// </summary>
        private ModelElementChangeDataRetriever CreateChangeBatchForModel(SyncKnowledge destinationKnowledge, ChangeBatch result)
        {

            var deads = GetModelDeletes(destinationKnowledge.ReplicaId.GetGuidId());
            foreach (var dead in deads)
            {
                ItemChange itemChange = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(dead.RelationIdentifiers["DeadEntity"].Value, dead.ObjectUuid), ChangeKind.Deleted,
                    new SyncVersion(0, dead.CreationVersion), new SyncVersion(0, dead.LastUpdateVersion));
                itemChange.WorkEstimate = 1;
                result.AddChange(itemChange);
            }

            var changes = GetModelChanges(destinationKnowledge.ReplicaId.GetGuidId());
            foreach (var change in changes)
            {
                ItemChange itemChange = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(GetModel().GetElementUuidForModelElementType(change.GetType()), change.ElementGuid), ChangeKind.Update,
                    new SyncVersion(0, change.CreationVersion), new SyncVersion(0, change.LastUpdateVersion));
                itemChange.WorkEstimate = 1;
                result.AddChange(itemChange);
            }

            return new ModelElementChangeDataRetriever(IdFormats, changes, GetModel());
        }

        /// <summary>
        /// Blob ids use Guid.Empty as the entity part. Both versions are the server version when
        /// downloading and the client version when uploading, so every blob in one batch has the
        /// same version.
        /// </summary>
        private BlobChangeDataRetriever CreateChangeBatchForBlobs(SyncKnowledge destinationKnowledge, ChangeBatch result, bool download)
        {
            // The fetch queue is read from the client store, which this cast requires to be a
            // SqlCompactDbClient. The download flag picks the queue direction.
            var blobList = (((SqlCompactDbClient)SyncSession.ClientDataContext.DbClient).GetBlobsFromFetchQueue(download));

            foreach (var blob in blobList)
            {
                ItemChange itemChange = new ItemChange(IdFormats, syncKnowledge.ReplicaId, DaldaViaSyncId.Create(Guid.Empty, blob.BlobId), ChangeKind.Update,
                    new SyncVersion(0, download ? SyncSession.ServerVersion : SyncSession.ClientVersion), new SyncVersion(0, download ? SyncSession.ServerVersion : SyncSession.ClientVersion));
                itemChange.WorkEstimate = 1;
                result.AddChange(itemChange);
            }

            return new BlobChangeDataRetriever(IdFormats, blobList);
        }

        /// <summary>
        /// Begins the initial phase of a change batch to get the changes from another provider's data store
        /// </summary>
        /// <param name="entityUuid"></param>
        /// <param name="knowledge"></param>
        protected abstract void BeginSyncBatch(Guid entityUuid, SyncKnowledge knowledge);

        /// <summary>
        /// Applies the source ChangeBatch to this provider's data store
        /// </summary>
        /// <param name="resolutionPolicy"></param>
        /// <param name="sourceChanges"></param>
        /// <param name="changeDataRetriever"></param>
        /// <param name="knowledge"></param>
        protected abstract void ProcessModelChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncKnowledge knowledge);

        /// <summary>
        /// Called with fresh knowledge at the start of the Model step, from GetSyncBatchParameters
        /// and again from GetChangeBatch.
        /// </summary>
        protected abstract void BeginModelSyncBatch(SyncKnowledge knowledge);

        /// <summary>
        /// Its result for the current entity and partner replica is read into an array by
        /// CreateChangeBatchForData and served in pages.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetDataChanges(Guid syncPartnerReplicaId, ModelEntityBase entity);

        /// <summary>
        /// Each element becomes an Update item in the model batch, and the same sequence is handed
        /// to ModelElementChangeDataRetriever.
        /// </summary>
        protected abstract IEnumerable<ModelElement> GetModelChanges(Guid syncPartnerReplicaId);

        /// <summary>
        /// Each returned dead must have a DeadEntity relation identifier, which
        /// CreateDeleteBatchForData reads for the item id.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetDataDeletes(Guid syncPartnerReplicaId, ModelEntityBase entity);

        /// <summary>
        /// Each returned dead must have a DeadEntity relation identifier, which
        /// CreateChangeBatchForModel reads for the item id.
        /// </summary>
        protected abstract IEnumerable<EntityObject> GetModelDeletes(Guid syncPartnerReplicaId);

        /// <summary>
        /// Provides the element-type uuids for model updates and the model handed to the model
        /// retriever; ReadModelChanges also reads from it.
        /// </summary>
        protected abstract Model GetModel();

        /// <summary>
        /// The body runs against the store that receives the changes, with that store's own
        /// definition of the current entity. If that store has no entity with the name, body is not
        /// called.
        /// </summary>
        internal void ExecuteOnDbClient(Action<DbClient, ModelEntityBase> body)
        {
            ModelEntityBase entity = null;
            // The receiving store is the server when the client is the source and the client
            // otherwise. The entity is looked up by name, because each store holds its own model
            // definition.
            if (SyncSession.CurrentSyncSource == PartnerType.Client)
            {
                if (SyncSession.ServerDataContext.Model.Entities.TryGetValue(SyncSession.CurrentSyncEntity.Entity.Name, out entity))
                    body(SyncSession.ServerDataContext.DbClient, entity);
            }
            else
            {
                if (SyncSession.ClientDataContext.Model.Entities.TryGetValue(SyncSession.CurrentSyncEntity.Entity.Name, out entity))
                    body(SyncSession.ClientDataContext.DbClient, entity);
            }
        }

        /// <summary>
        /// Read changed elements from the data layer and convert them.
        /// </summary>
        /// <param name="entityName">The entity to select.</param>
        /// <param name="minChangeTimestamp">The minimum timestamp for change selection.</param>
        /// <param name="maxChangeTimestamp">The maximum timestamp for change selection.</param>
        /// <param name="syncPartnerReplicaId">Specifies the replica to get the replica relations values for.</param>
        /// <returns>The IObject graph to be synchronized.</returns>
        protected IEnumerable<EntityObject> ReadDataChanges(DataContext context, string entityName, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId)
        {
            // Selects changed objects of one entity between two timestamps for the partner
            // replica. The current user account uuid is passed for queries that refer to it.
            QueryParameter[] queryParameters =
            {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId),
                new QueryParameter("@UserAccountUuid", SyncSession.CurrentUserAccountUuid)
            };

            // An entity-specific QueryForChanges in the sync query definition replaces the
            // default; when several match, the first wins. The chosen text is a format string
            // whose {0} receives the entity name.
            var queryForChanges = SyncSession.SyncQueryDefinition.DefaultQueryForChanges;
            var syncTableDefinitions = SyncSession.SyncQueryDefinition.SyncTableDefinitions.Where(d => d.EntityName == entityName);

            if (syncTableDefinitions.Count() > 0)
            {
                queryForChanges = syncTableDefinitions.First().QueryForChanges;
            }

            var selectCommand = string.Format(CultureInfo.InvariantCulture, queryForChanges, entityName);
            // DoNotReadBlobs keeps blob content out of the selected objects.
            var changes = context.DbClient.Select(selectCommand, context.Model, new SelectSettings { BlobHandling = BlobHandling.DoNotReadBlobs, Environment = context.Environment }, queryParameters);

            // Localized text values are loaded per object only when the entity has a localized
            // text property, costing one extra read per change.
            if (context.Model.Entities[entityName].Properties.Any(p => p is TextProperty && ((TextProperty)p).IsLocalized))
            {
                foreach (var change in changes)
                {
                    context.DbClient.ReadLocalizedTextValues(change);
                }
            }

            return changes;
        }

        /// <summary>
        /// Read changed elements from the data layer and convert them.
        /// </summary>
        /// <param name="entityName">The entity to read deads for.</param>
        /// <param name="minChangeTimestamp">The minimum timestamp for change selection.</param>
        /// <param name="maxChangeTimestamp">The maximum timestamp for change selection.</param>
        /// <param name="syncPartnerReplicaId">Specifies the replica to get the replica relations values for.</param>
        /// <returns>The instance graph to be synchronized.</returns>
        protected IEnumerable<EntityObject> ReadDataDeletes(DataContext context, string entityName, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId)
        {
            QueryParameter[] queryParameters =
            {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId),
            };

            // Dead records of the entity are read through DeadOf with the same HasChanged filter
            // as data changes; no user account parameter is passed.
            var deleteQuery = string.Format(CultureInfo.InvariantCulture, "From D In DeadOf({0}) Where HasChanged(D, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select D", entityName);

            return context.Select(deleteQuery, queryParameters);
        }

        /// <summary>
        /// Read changed model elements from the data layer and convert them.
        /// </summary>
        /// <param name="minChangeTimestamp">The minimum timestamp for change selection.</param>
        /// <param name="maxChangeTimestamp">The maximum timestamp for change selection.</param>
        /// <param name="syncPartnerReplicaId">Specifies the replica to get the replica relations values for.</param>
        /// <returns>The instance graph to be synchronized.</returns>
        protected IEnumerable<EntityObject> ReadModelDeletes(DataContext context, byte[] minChangeTimestamp, byte[] maxChangeTimestamp, Guid syncPartnerReplicaId)
        {
            QueryParameter[] queryParameters =
            {
                new QueryParameter("@MinChangeTimestamp", minChangeTimestamp),
                new QueryParameter("@MaxChangeTimestamp", maxChangeTimestamp),
                new QueryParameter("@SyncPartnerReplicaId", syncPartnerReplicaId),
            };

            // Collects deads for each meta entity in modelEntities with one DeadOf query per name.
            // Results are combined with Union, which keeps each equal element only once.
            List<EntityObject> deads = new List<EntityObject>();
            foreach (string entity in modelEntities)
            {
                var deleteQuery = string.Format(CultureInfo.InvariantCulture, "From D In DeadOf({0}) Where HasChanged(D, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select D", entity);
                deads = deads.Union(context.Select(deleteQuery, queryParameters)).ToList();
            }

            return deads;
        }

        /// <summary>
        /// Returns the list of model meta data elements that have been changed since the last sync.
        /// </summary>
        /// <param name="minChangeTimestamp">The lower limit for the timestamp.</param>
        /// <param name="maxChangeTimestamp">The upper limit for the timestamp.</param>
        /// <param name="syncPartnerReplicaId">The sync partner.</param>
        /// <returns>The changed model meta data elements.</returns>
        protected IEnumerable<ModelElement> ReadModelChanges(ulong minChangeTimestamp, ulong maxChangeTimestamp, Guid syncPartnerReplicaId)
        {
            // Builds a chain of Unions over every changed model element. It covers entities with
            // ModelAndData or ModelOnly and their properties, relations, interfaces, validation
            // rules, permissions, property and relation permissions and triggers. It then adds
            // actions and their permissions, entity views and their permissions, named sets, model
            // permissions and cultures. The LINQ chain is deferred, so HasChanged runs when the
            // caller enumerates the result.
            var model = GetModel();

            var entities = model.UserEntities.Union(model.ApplicationSpecificEntities).Where(e => e.SyncBehavior == SyncContent.ModelAndData || e.SyncBehavior == SyncContent.ModelOnly);
            var changes = entities.Where(e => e.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>();

            foreach (var entity in entities)
            {
                changes = changes.Union(entity.Properties.Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                changes = changes.Union(entity.AllRelations.Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                changes = changes.Union(entity.ImplementedInterfaces.Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                changes = changes.Union(entity.ValidationRules.Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

                changes = changes.Union(entity.Permissions.Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
                // The permissions of SYS_UIModule, SYS_NavigationSection and SYS_NavigationCommand
                // are added regardless of each entity's sync behaviour. Because this sits inside
                // the loop it is added once per entity, and Union keeps each element only once.
                changes = changes.Union(model.Entities["SYS_UIModule"].Permissions.Union(model.Entities["SYS_NavigationSection"].Permissions).Union(model.Entities["SYS_NavigationCommand"].Permissions).Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

                changes = changes.Union(entity.Properties.SelectMany(p => p.Permissions, (p, perm) => new { p = p, perm = perm }).Where(a => a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Select(a => a.perm).Cast<ModelElement>());
                changes = changes.Union(entity.AllRelations.SelectMany(p => p.Permissions, (p, perm) => new { p = p, perm = perm }).Where(a => a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Select(a => a.perm).Cast<ModelElement>());
                changes = changes.Union(entity.Triggers.Where(t => t.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            }

            changes = changes.Union(model.Actions.Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            changes = changes.Union(model.Actions.SelectMany(p => p.Permissions, (r, perm) => new { r = r, perm = perm }).Where(a => a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Select(a => a.perm).Cast<ModelElement>());

            // Filter out the entity views that have no corresponding entities on the client
            // (It would consume a lot of unnecessary network and database load to sync them too)
            changes = changes.Union(
                model.EntityViews
                .Where(r => r.TargetEntity == null || (r.TargetEntity != null && (r.TargetEntity.SyncBehavior != SyncContent.NoSync || r.TargetEntity.Name == "SYS_Entity")))
                .Where(r => r.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            // Permissions of entity views pass the same target filter as the views themselves: no
            // target, a target that is synced, or SYS_Entity as the target.
            changes = changes.Union(model.EntityViews
                .SelectMany(p => p.Permissions, (r, perm) => new { r = r, perm = perm })
                .Where(a => a.perm.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId))
                .Where(a => a.r.TargetEntity == null || (a.r.TargetEntity != null && (a.r.TargetEntity.SyncBehavior != SyncContent.NoSync || a.r.TargetEntity.Name == "SYS_Entity")))
                .Select(a => a.perm).Cast<ModelElement>());

            changes = changes.Union(model.NamedSetDefinitions.Where(s => s.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            changes = changes.Union(model.Permissions.Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());
            changes = changes.Union(model.Cultures.Where(p => p.HasChanged(minChangeTimestamp, maxChangeTimestamp, syncPartnerReplicaId)).Cast<ModelElement>());

            return changes;
        }

        /// <summary>
        /// The eleven meta entity names whose dead records ReadModelDeletes queries, one DeadOf
        /// query each.
        /// </summary>
        private static string[] modelEntities = { "Entity", "Property", "Relation", "ValidationRule", "ModelEntityInterface", "ModelAction", "EntityView", "Permission", "NamedSetDefinition", "Trigger", "Culture" };

        /// <summary>
        /// The base check accepts any partner. GetChangeBatch throws InvalidOperationException
        /// whenever an override returns false.
        /// </summary>
        protected virtual bool VerifySyncPartnerReplicaId(Guid syncPartnerReplicaId)
        {
            return true;
        }

        public SyncProviderBase(SyncSession session)
        {
            // Version 0 and Guid.Empty remain in effect until a subclass assigns CurrentVersion
            // and ReplicaId; every batch's knowledge is built from them.
            syncIdFormatGroup = CreateSyncIdFormatGroup();

            this.SyncSession = session;
            CurrentVersion = 0;
            ReplicaId = Guid.Empty;
            SyncSessionContext = null;
        }

        #endregion
    }
}
