/*
 * Runs one synchronization pass between a client DataContext and the server context held in
 * SyncSettings. Both contexts are switched into system and sync mode and CLR property generation
 * is turned off. A SyncSession is then built from the settings and shared by a server-side remote
 * provider and a client-side local provider, and a SyncOrchestrator drives the exchange in the
 * configured direction. On a foreign-key failure, the session's replica id and anchors are copied
 * into the exception so the caller can retry from the same point. The modes are reset after the
 * run, whether or not it throws.
 */
using Microsoft.Synchronization;
using System;
using System.Security;
using System.Security.Permissions;

namespace DaldaVia.Data
{
    /// <summary> 
    /// Provides extension methods operating on DataContext
    /// </summary>
    public static class DataContextExtensions
    {
        #region Public Members

        /// <summary>
        /// Synchronizes the client data context with the server .
        /// </summary>
        /// <param name="dataContext">DataContext instance representing the client with whom to synchronize.</param>
        /// <param name="settings">SyncSettings with information about server, sync-content, etc..</param>
        public static void Sync(this DataContext dataContext, SyncSettings settings)
        {
            // Both checks run before either context is switched, so rejected settings leave the
            // contexts untouched.
            if (settings.ServerContext == null)
            {
                throw new ArgumentNullException("settings.ServerContext", "Server context must not be null");
            }

            // Guid.Empty counts as no device id, and the default SyncSettings leave it empty, so
            // callers must assign one before syncing.
            if (settings.CurrentDeviceId == Guid.Empty)
            {
                throw new ArgumentNullException("settings.CurrentDeviceId", "DeviceId must not be null or empty");
            }

            dataContext.EnableSystemMode();
            settings.ServerContext.EnableSystemMode();

            dataContext.Model.IsSyncMode = true;
            settings.ServerContext.Model.IsSyncMode = true;

            // The client model's current setting is captured before both models stop generating
            // CLR properties for the duration of the sync.
            var generateClrProperties = dataContext.Model.GenerateClrProperties;
            dataContext.Model.GenerateClrProperties = false;
            settings.ServerContext.Model.GenerateClrProperties = false;

            // One session object carries the contexts, content selection, transaction flag and
            // initial-sync flag, and both providers share it, so anchors and object lists written
            // while applying changes on one side are visible to the other.
            var syncSession = DaldaVia.Data.Sync.SyncSession.Create(dataContext, settings.ServerContext, settings.SyncContent, settings.UseTransaction, settings.IsInitialSync);
            syncSession.SkipChunks = settings.SkipChunks;
            syncSession.BlobRetryInfo = settings.BlobRetryInfo;
            syncSession.CurrentUserAccountUuid = settings.CurrentUserAccountUuid;
            syncSession.CurrentDeviceId = settings.CurrentDeviceId;
            // The attempt start time is read from the database clock rather than the local
            // machine, and .Value assumes the call returns a time.
            syncSession.SyncAttemptStarted = dataContext.DbClient.GetUtcFromDatabase().Value;

            // Handlers are attached only when supplied; the orchestrator raises state and
            // staged-progress events while Synchronize runs.
            var syncOrchestrator = new SyncOrchestrator();
            if (settings.StateChangedEventHandler != null)
            {
                syncOrchestrator.StateChanged += settings.StateChangedEventHandler;
            }

            if (settings.ProgressEventHandler != null)
            {
                syncOrchestrator.SessionProgress += settings.ProgressEventHandler;
            }

            // The server side is the remote provider; the same variable is reused for the client
            // provider below, so each provider is configured right after it is created.
            KnowledgeSyncProvider targetProvider = new DaldaVia.Data.Sync.ServerSyncProvider(syncSession);
            syncOrchestrator.RemoteProvider = targetProvider;
            if (settings.DaldaViaProgressEventHandler != null)
            {
                (targetProvider as DaldaVia.Data.Sync.ServerSyncProvider).SyncStepStarted += settings.DaldaViaProgressEventHandler;
            }
            // SourceWins on both providers means that, in either direction, the sending replica's
            // change overwrites the receiver's on conflict.
            targetProvider.Configuration.ConflictResolutionPolicy = ConflictResolutionPolicy.SourceWins;

            targetProvider = new DaldaVia.Data.Sync.ClientSyncProvider(syncSession);
            syncOrchestrator.LocalProvider = targetProvider;
            if (settings.DaldaViaProgressEventHandler != null)
            {
                (targetProvider as DaldaVia.Data.Sync.ClientSyncProvider).SyncStepStarted += settings.DaldaViaProgressEventHandler;
            }
            targetProvider.Configuration.ConflictResolutionPolicy = ConflictResolutionPolicy.SourceWins;
            // The SyncSettings default is Upload, which sends only local client changes to the
            // remote server provider.
            syncOrchestrator.Direction = settings.Order;

            try
            {
                syncOrchestrator.Synchronize();
            }
            catch (Exception)
            {
                // on FK constraint error, save current sync session information in exception object for reuse on next sync attempt
                if (syncSession.Exception is Database.ForeignKeyException)
                {
                    // The session records the underlying failure apart from the exception the
                    // orchestrator throws, so the type test is made on syncSession.Exception.
                    var fkEx = syncSession.Exception as Database.ForeignKeyException;
                    fkEx.ClientReplicaId = syncSession.ClientReplicaId;
                    // The retry window starts one past the last anchor sent for the entity that
                    // failed, in the same anchor + 1 byte form that GetDataChanges reads from; for
                    // example, LastSentAnchor 41 gives a first change anchor of 42.
                    fkEx.FirstChangeAnchor = BitConverter.GetBytes(syncSession.CurrentSyncEntity.LastSentAnchor + 1);
                    fkEx.ClientVersion = BitConverter.GetBytes(syncSession.ClientVersion);
                    // Throwing fkEx replaces the orchestrator's exception, so the caller receives
                    // the foreign-key exception together with the retry data.
                    throw fkEx;
                }
                // otherwise log the exception
                else if (syncSession.Exception != null)
                {
                    // Other recorded session failures are logged at debug level, and then the
                    // orchestrator's original exception is rethrown unchanged.
                    Common.Logger.Write(Common.LogLevel.Debug, syncSession.Exception, "syncSession.Exception");
                    throw;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // Runs whether Synchronize returns normally or a catch branch rethrows.
                dataContext.DisableSystemMode();
                settings.ServerContext.DisableSystemMode();

                dataContext.Model.IsSyncMode = false;
                settings.ServerContext.Model.IsSyncMode = false;

                dataContext.Model.GenerateClrProperties = generateClrProperties;
                settings.ServerContext.Model.GenerateClrProperties = generateClrProperties;
            }
        }
        #endregion
    }
}
