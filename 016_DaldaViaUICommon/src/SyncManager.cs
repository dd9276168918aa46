/*
 * Runs one sync of the local client database against the server database and exposes its progress
 * as bindable properties for a WPF view. SyncAsync starts Sync on a background task. Sync takes a
 * non-blocking lock, checks the routing service and rebuilds the server data context when it is
 * stale or points somewhere else. It then loads the syncable entities and hands a SyncSettings
 * with three callbacks to the client data context's Sync. The callbacks turn progress, state
 * changes and sync steps into CurrentSyncStep, SyncStateDescription, ItemsSynced and the
 * SyncedEntities list. After success the per-entity change counts become EntityObjectTypes flags
 * for the application service; on failure the exception is mapped to a SyncResult and a user
 * message, and both cloned sync-mode connections are released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Microsoft.Synchronization;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.RoutingService;
using DaldaVia.Data.Sync;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Properties;
using DaldaVia.UI.Common.Sync;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// This class is supposed to handle syncing data between the local SQL CE database and the central server.
    /// </summary>
    public class SyncManager : ViewModel, IDisposable
    {
        /// <summary>
        /// Raised through OnSyncFinished once for each Sync run that obtains the lock: with Success
        /// after the finish message, or with the mapped result from the catch block. It fires on
        /// whatever thread runs Sync, which is a task thread when started through SyncAsync.
        /// </summary>
        public event EventHandler<SyncFinishedEventArgs> SyncFinished;

        /// <summary>
        /// Taken with Monitor.TryEnter in Sync, so a second caller does not wait but returns at
        /// once without syncing; it is released only in Sync's finally block.
        /// </summary>
        private readonly object lockSync = new object();
        /// <summary>
        /// Shared by the ClientDataContext and ServerDataContext getters so two threads cannot both
        /// run InitializeOrThrow on the same connection at the same time.
        /// </summary>
        private readonly object dataContextLock = new object();

        /// <summary>
        /// UTC time of the last "client outdated" alert; Sync shows that alert again only when this
        /// is null or more than 24 hours in the past.
        /// </summary>
        private DateTime? lastVersionOutdatedNotification;

        /// <summary>
        /// Clone of the application's server connection with IsSyncMode set. The constructor leaves
        /// it uninitialized, so the first read of ServerDataContext or
        /// PrepareDataContextConnections initializes it. Sync may set its DataContext to null to
        /// force a new context.
        /// </summary>
        private DataContextConnection ServerDataContextConnection { get; set; }
        /// <summary>
        /// Clone of the application's client connection with IsSyncMode set; unlike the server
        /// connection it is initialized in the constructor.
        /// </summary>
        private DataContextConnection ClientDataContextConnection { get; set; }

        /// <summary>
        /// Returns the client data context and first runs InitializeOrThrow whenever the
        /// connection's Initialized flag is false; the lock keeps that check and initialization
        /// atomic.
        /// </summary>
        private DaldaVia.Data.DataContext ClientDataContext
        {
            get
            {
                lock (this.dataContextLock)
                {
                    if (!this.ClientDataContextConnection.Initialized)
                        this.ClientDataContextConnection.InitializeOrThrow();

                    return this.ClientDataContextConnection.FullDataContext;
                }
            }
        }

        /// <summary>
        /// Same lazy pattern for the server side; because the server connection starts
        /// uninitialized, this getter may be where its first initialization happens, for example
        /// when SyncSettings.ServerContext is filled.
        /// </summary>
        private DaldaVia.Data.DataContext ServerDataContext
        {
            get
            {
                lock (this.dataContextLock)
                {
                    if (!this.ServerDataContextConnection.Initialized)
                        this.ServerDataContextConnection.InitializeOrThrow();

                    return this.ServerDataContextConnection.FullDataContext;
                }
            }
        }

        /// <summary>
        /// UTC time from which the server data context's age is measured. Example: set on day 1 at
        /// 09:00; a Sync on day 9 finds it earlier than UtcNow.AddDays(-7), disposes the context
        /// and resets this to the current time.
        /// </summary>
        private DateTime ServerDataContextDate { get; set; }
        
        /// <summary>
        /// Gets or sets the item that is currently synced.
        /// </summary>
        public SyncItem CurrentSyncedItem { get; set; }

        /// <summary>
        /// Gets or sets the entities that are processed.
        /// </summary>
        /// <value>The entities.</value>
        public ObservableCollection<SyncItem> EntitiesToSync { get; private set; }

        /// <summary>
        /// Gets the result of the last sync.
        /// </summary>
        public ObservableCollection<SyncItem> SyncedEntities { get; private set; }

        /// <summary>
        /// Written by StateChangedEventHandler with the orchestrator's new state; the step handler
        /// reads it to choose between the upload and download wording and step numbers.
        /// </summary>
        private Microsoft.Synchronization.SyncOrchestratorState syncState;

        /// <summary>
        /// Gets or sets the state of the sync.
        /// </summary>
        /// <value>
        /// The state of the sync.
        /// </value>
        public SyncOrchestratorState SyncState
        {
            get
            {
                return this.syncState;
            }
            set
            {
                this.syncState = value;
                this.OnPropertyChanged("SyncState");
            }
        }

        private string syncStateDescription;

        /// <summary>
        /// Gets or sets the sync state description.
        /// </summary>
        /// <value>
        /// The sync state description.
        /// </value>
        public string SyncStateDescription
        {
            get
            {
                return this.syncStateDescription;
            }
            set
            {
                this.syncStateDescription = value;
                this.OnPropertyChanged("SyncStateDescription");
            }
        }

        private int itemsSynced;

        /// <summary>
        /// Gets or sets the items synced.
        /// </summary>
        /// <value>
        /// The items synced.
        /// </value>
        public int ItemsSynced
        {
            get
            {
                return this.itemsSynced;
            }
            set
            {
                this.itemsSynced = value;
                this.OnPropertyChanged("ItemsSynced");
            }
        }

        private int itemsToSync;

        /// <summary>
        /// Gets or sets the items to sync.
        /// </summary>
        /// <value>
        /// The items to sync.
        /// </value>
        public int ItemsToSync
        {
            get
            {
                return this.itemsToSync;
            }
            set
            {
                this.itemsToSync = value;
                this.OnPropertyChanged("ItemsToSync");
            }
        }

        private bool itemsToSyncAvailable;

        /// <summary>
        /// Gets or sets a value indicating whether [items to sync available].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [items to sync available]; otherwise, <c>false</c>.
        /// </value>
        public bool ItemsToSyncAvailable
        {
            get
            {
                return this.itemsToSyncAvailable;
            }
            set
            {
                this.itemsToSyncAvailable = value;
                this.OnPropertyChanged("ItemsToSyncAvailable");
            }
        }

        private bool syncInProgress;

        /// <summary>
        /// Gets or sets a value indicating whether [sync in progress].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [sync in progress]; otherwise, <c>false</c>.
        /// </value>
        public bool SyncInProgress
        {
            get
            {
                return this.syncInProgress;
            }
            set
            {
                this.syncInProgress = value;
                this.OnPropertyChanged("SyncInProgress");

                // Asks WPF to re-evaluate command CanExecute states after the flag changes. The
                // call is marshalled to the dispatcher because Sync sets this flag from a
                // background thread, and the null checks let the setter run when no WPF
                // Application exists.
                if (System.Windows.Application.Current != null &&
                    System.Windows.Application.Current.Dispatcher != null)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() => CommandManager.InvalidateRequerySuggested()));
                }
            }
        }


        private bool hasError;

        /// <summary>
        /// Gets or sets a value indicating whether this instance has sync error.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has sync error; otherwise, <c>false</c>.
        /// </value>
        public bool HasError
        {
            get
            {
                return this.hasError;
            }
            set
            {
                this.hasError = value;
                this.OnPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// Gets the date of the last successful sync.
        /// </summary>
        /// <value>
        /// The date of the last successful sync.
        /// </value>
        public DateTime LastSuccessfulSync
        {
            get
            {
                // Queries the client database for this device's active sync client on every read
                // rather than caching, and converts the stored time to local time.
                return this.ClientDataContext.DbClient.GetActiveSyncClient(DaldaViaApplication.Current.ApplicationSettings.DeviceId).LastSuccessfulSync.ToLocalTime();
            }
        }

        private int currentSyncStep;

        /// <summary>
        /// Gets sync UI progress.
        /// </summary>
        /// <value>
        /// The progress value.
        /// </value>
        public int CurrentSyncStep
        {
            get
            {
                return this.currentSyncStep;
            }
            set
            {
                this.currentSyncStep = value;
                this.OnPropertyChanged("CurrentSyncStep");
            }
        }

        /// <summary>
        /// Replaced with a new list rather than modified in place, so the setter raises
        /// PropertyChanged. Sync empties it at the start of each run and fills it from the client
        /// database when a ForeignKeyException ends the sync.
        /// </summary>
        private List<EntityObject> brokenEntityObjects = new List<EntityObject>();

        public List<EntityObject> BrokenEntityObjects
        {
            get
            {
                return this.brokenEntityObjects;
            }
            set
            {
                this.brokenEntityObjects = value;
                this.OnPropertyChanged("BrokenEntityObjects");
            }
        }

        /// <summary>
        /// Name of the relation reported by a ForeignKeyException; reset to null at the start of
        /// each Sync.
        /// </summary>
        private string invalidRelationName;

        public string InvalidRelationName
        {
            get
            {
                return this.invalidRelationName;
            }
            set
            {
                this.invalidRelationName = value;
                this.OnPropertyChanged("InvalidRelationName");
            }
        }

        /// <summary>
        /// Uuid of the related object reported by a ForeignKeyException; Sync resets it to
        /// Guid.Empty, not null, at the start of each run.
        /// </summary>
        private Guid? invalidRelationGuid;

        public Guid? InvalidRelationGuid
        {
            get
            {
                return this.invalidRelationGuid;
            }
            set
            {
                this.invalidRelationGuid = value;
                this.OnPropertyChanged("InvalidRelationGuid");
            }
        }

        /// <summary>
        /// False from the start of each Sync and set to true only at the end of the success path,
        /// so a failed run leaves it false.
        /// </summary>
        private bool syncResultsAvailable;

        public bool SyncResultsAvailable
        {
            get
            {
                return this.syncResultsAvailable;
            }
            set
            {
                this.syncResultsAvailable = value;
                this.OnPropertyChanged("SyncResultsAvailable");
            }
        }

        private string dialogDescription;

        public string DialogDescription
        {
            get
            {
                return this.dialogDescription;
            }

            set
            {
                this.dialogDescription = value;
                this.OnPropertyChanged("DialogDescription");
            }
        }

        /// <summary>
        /// Passed into every SyncSettings, so this single object carries blob retry state across
        /// all sync runs of this manager.
        /// </summary>
        internal BlobRetryInfo BlobRetryInfo { get; set; }

        /// <summary>
        /// The connections must exist before ClientDataContext is read below for the last sync
        /// date; the server connection is only cloned here, while the client one is initialized at
        /// once.
        /// </summary>
        public SyncManager()
        {
            this.EntitiesToSync = new ObservableCollection<SyncItem>();
            this.SyncedEntities = new ObservableCollection<SyncItem>();

            this.ServerDataContextConnection = this.CreateAndInitializeDataContextConnection(ConnectionType.ApplicationServer, false);
            this.ClientDataContextConnection = this.CreateAndInitializeDataContextConnection(ConnectionType.ApplicationClient, true);
            this.ServerDataContextDate = DateTime.UtcNow;
                
            this.BlobRetryInfo = new BlobRetryInfo();
                
            // GetActiveSyncClient can return null for a device without an active sync client;
            // SyncStateDescription then stays unset until the first sync.
            var config = this.ClientDataContext.DbClient.GetActiveSyncClient(DaldaViaApplication.Current.ApplicationSettings.DeviceId);

            if (config != null)
            {
                this.SyncStateDescription = string.Format(Resources.StatusMessage_LastSyncDate, config.LastSuccessfulSync.ToLocalTime());
            }

            // The header text shows the automatic sync interval in whole or fractional minutes,
            // for example 15 for a fifteen-minute interval.
            this.DialogDescription = string.Format(Resources.SyncProgress_HeaderDescription, DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval.TotalMinutes);

            // Rebuilds the header text from the current interval each time an
            // ApplicationSettingsChangedEvent is published.
            EventAggregator.Instance.GetEvent<ApplicationSettingsChangedEvent>()
                .Subscribe((object o) =>
                {
                    this.DialogDescription = string.Format(Resources.SyncProgress_HeaderDescription, DaldaViaApplication.Current.ApplicationSettings.AutomaticSynchronizationInterval.TotalMinutes);
                });
        }

        /// <summary>
        /// Only initialized connections are handled. For each, the context is taken from
        /// FullDataContext and the connection's DataContext is set to null before Dispose is called
        /// on the context.
        /// </summary>
        public void Dispose()
        {
            foreach (DataContextConnection connection in new[] { this.ClientDataContextConnection, this.ServerDataContextConnection })
            {
                if (connection.Initialized)
                {
                    var dataContext = connection.FullDataContext;

                    connection.DataContext = null;
                    dataContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Sync client object context with server object context async.
        /// </summary>
        public void SyncAsync()
        {
            var currentUser = Guid.Empty;
            
            if (DaldaViaApplication.Current.User != null)
            {
                // The current user is read as a dynamic object, and its UserAccount member
                // supplies the ObjectUuid that Sync receives.
                var userAccount = (DaldaViaApplication.Current.User as DynamicObject).GetMember("UserAccount") as EntityObject;
                currentUser = userAccount.ObjectUuid;
                this.SyncAsync(currentUser);
            }
            else
            {
                // Without a current user no sync is started; only an error is logged.
                Logger.Write(LogLevel.Error, "Could not determine user account id in SyncAsync.");
            }
        }

        /// <summary>
        /// SyncInProgress is set before the task starts so bound UI and commands show the busy
        /// state at once. If another sync already holds the lock, the new Sync returns immediately,
        /// and the running sync's finally block clears the flag.
        /// </summary>
        public void SyncAsync(Guid user, bool isInitialSync = false)
        {
            this.SyncInProgress = true;
            // Exceptions that escape Sync on the task are passed to DebugWriteExceptions; Sync
            // itself catches ordinary failures and reports them through SyncFinished.
            Task.Factory.StartNewWithCulture(() => this.Sync(user, isInitialSync)).DebugWriteExceptions();
        }

        public void Sync(Guid userAccount, bool isInitialSync = false)
        {
            // Non-blocking check: a run already in progress makes this call a no-op, with no
            // SyncFinished event and no state changes.
            if (!Monitor.TryEnter(this.lockSync))
            {
                return;
            }

            Task messageTask = null;
            var connectionEstablished = false;

            try
            {
                if (Logger.LogLevel == LogLevel.ReplicationInfo)
                {
                    // At ReplicationInfo log level a fresh session id is put into the logical call
                    // context for this run; the finally block clears it again.
                    System.Runtime.Remoting.Messaging.CallContext.LogicalSetData("DaldaVia.Data.Sync.SessionId", Guid.NewGuid());
                }

                // The bound collections and result properties are reset on the dispatcher thread,
                // because ObservableCollection changes notify bound views.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        this.SyncedEntities.Clear();
                        this.BrokenEntityObjects = new List<EntityObject>();

                        this.InvalidRelationName = null;
                        this.InvalidRelationGuid = Guid.Empty;
                    }));

                this.SyncResultsAvailable = false;

                this.CurrentSyncStep = 0;
                this.HasError = false;
                // Logs the client's sync version before the run; the success path logs it again
                // afterwards, so the two log lines bracket the run.
                Logger.Write(LogLevel.ReplicationInfo, "Sync has started with version {0}.", this.ClientDataContext.DbClient.GetSyncConfig().CurrentVersion);
                this.SyncStateDescription = string.Empty;

                this.SyncInProgress = true;

                var initializationMessage = Resources.StatusMessage_InitializeSync;

                this.SyncStateDescription = initializationMessage;
                // ShowStatusMessage forwards the text to the application service, while the
                // Publish below informs StatusMessageEvent subscribers; every later step message
                // goes to both.
                this.ShowStatusMessage(initializationMessage + " ...", ref messageTask);

                EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(initializationMessage, StatusMessageType.SyncStatus));
                // Step 1 is initialization. The step handler below then uses 2 to 6 while
                // uploading, 7 to 14 while downloading, and 10 and 11 for the internal blob
                // cleanups.
                this.CurrentSyncStep = 1;

                var service = CreateRoutingService(
                        DaldaViaApplication.Current.ApplicationSettings.ServiceUser, 
                        DaldaViaApplication.Current.ApplicationSettings.ServicePassword);

                // When the service reports itself unavailable, the sync stops before touching any
                // database; the exception thrown here maps to SyncResult.RoutingServiceUnavailable
                // in the catch block.
                var status = service.GetStatus();

                if (!status.IsAvailable)
                {
                    DaldaVia.Common.Logger.Write(LogLevel.Warning, status.Error, "Management service unavailable.");
                    throw new RoutingServiceUnavailableException();
                }

                // The returned connection information supplies the server connection string that
                // the current server data context is compared against below.
                var info = service.GetConnectionInformation(
                    DaldaViaApplication.Current.ApplicationSettings.ServiceUser,
                    DaldaViaApplication.Current.ApplicationSettings.ServicePassword);

                // From here on a failure is no longer treated as a communication problem. Before
                // this point an exception that matches no other case is reported as
                // RoutingServiceUnavailable.
                connectionEstablished = true;

                // The server data context is dropped for either of two reasons: it is older than
                // seven days, or its connection string differs from the one the routing service
                // just returned.
                if (this.ServerDataContextConnection.Initialized &&
                    this.ServerDataContextDate < DateTime.UtcNow.AddDays(-7))
                {
                    var dataContext = this.ServerDataContextConnection.FullDataContext;
                    this.ServerDataContextConnection.DataContext = null;
                    dataContext.Dispose();

                    this.ServerDataContextDate = DateTime.UtcNow;
                }
                else if (this.ServerDataContextConnection.Initialized &&
                         this.ServerDataContextConnection.FullDataContext.DbClient.ConnectionString != info.ConnectionString)
                {
                    // Only the data source, catalog, user and password are compared. Example:
                    // strings that differ only in a timeout keyword keep the existing context,
                    // while a different InitialCatalog disposes it.
                    var currentBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(this.ServerDataContextConnection.FullDataContext.DbClient.ConnectionString);
                    var connectionBuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(info.ConnectionString);

                    if (currentBuilder.DataSource != connectionBuilder.DataSource ||
                        currentBuilder.InitialCatalog != connectionBuilder.InitialCatalog ||
                        currentBuilder.UserID != connectionBuilder.UserID ||
                        currentBuilder.Password != connectionBuilder.Password)
                    {
                        //Dispose the server data context
                        var dataContext = this.ServerDataContextConnection.DataContext;
                        this.ServerDataContextConnection.DataContext = null;
                        ((IDisposable)dataContext).Dispose();
                    }
                }

                // Re-initializes any connection whose context was dropped above; an existing one
                // instead has its model refreshed and, on the server side, its system batch checks
                // run.
                this.PrepareDataContextConnections();

                // LoadEntities changes the bound EntitiesToSync collection, so it runs on the UI
                // thread, after the model refresh it depends on.
                Application.Current.Dispatcher.Invoke(() => this.LoadEntities());

                // A new settings object is assigned here, and the DeviceId used in SyncSettings
                // below is read from it.
                DaldaViaApplication.Current.ApplicationSettings = new DaldaViaApplicationSettings();
                
                // Counters are reset before the run; the callbacks below overwrite them as the
                // orchestrator reports work.
                this.ItemsSynced = 0;
                this.ItemsToSync = 0;
                this.ItemsToSyncAvailable = false;

                // Reading SkipChunks here may query the server environment once; the value is then
                // cached for the manager's lifetime. ServerContext may trigger the lazy server
                // initialization.
                var syncSettings = new SyncSettings
                {
                    SkipChunks = this.SkipChunks,
                    BlobRetryInfo = this.BlobRetryInfo,
                    ServerContext = this.ServerDataContext,
                    CurrentUserAccountUuid = this.ServerDataContextConnection.CurrentSettings.UserAccountUuid,
                    SyncContent = SyncContent.Data,
                    UseTransaction = true,
                    IsInitialSync = isInitialSync,
                    CurrentDeviceId = DaldaViaApplication.Current.ApplicationSettings.DeviceId,
                    ProgressEventHandler = (o, e) =>
                    {
                        // CompletedWork is cumulative within a state, so the item's share is the
                        // difference from the previous count. Example: ItemsSynced 3 and
                        // CompletedWork 10 add 7 changes to CurrentSyncedItem, then ItemsSynced
                        // becomes 10.
                        this.ItemsToSync = (int)e.TotalWork;
                        if (CurrentSyncedItem != null)
                        {
                            CurrentSyncedItem.NumberOfChanges += ((int)e.CompletedWork - ItemsSynced);

                            // An item enters SyncedEntities only once and only after at least one
                            // change, so that list holds the items that actually changed, which
                            // the success path relies on.
                            if (CurrentSyncedItem.NumberOfChanges > 0 && !SyncedEntities.Contains(CurrentSyncedItem))
                            {
                                this.Dispatcher.Invoke(new Action(() => SyncedEntities.Add(CurrentSyncedItem)));
                            }
                        }

                        this.ItemsSynced = (int)e.CompletedWork;
                    },
                    StateChangedEventHandler = (o, state) =>
                    {
                        // Counters return to zero on each state change so the next state's
                        // CompletedWork, which starts again, gives correct differences in the
                        // progress handler.
                        this.SyncState = state.NewState;
                        this.ItemsSynced = 0;
                        this.ItemsToSync = 0;
                    },
                    DaldaViaProgressEventHandler = (o, p) =>
                    {
                        // Stays empty for states other than uploading and downloading, so the
                        // description then starts with a space.
                        string operationDescription = string.Empty;

                        //SyncOrchestratorState.UploadingChanges = 1
                        if (this.SyncState == SyncOrchestratorState.UploadingChanges) { operationDescription = Resources.Sync_UploadOperation; }

                        //SyncOrchestratorState.DownloadingChanges = 2
                        else if (this.SyncState == SyncOrchestratorState.DownloadingChanges) { operationDescription = Resources.Sync_DownloadOperation; }

                        
                        // Cleared at every step; steps that find no matching entity leave it null,
                        // and the progress handler then credits no item.
                        this.CurrentSyncedItem = null;

                        switch (p.SyncStep)
                        {
                            //DaldaVia SyncStep.Model
                            case SyncStep.Model:
                                // The model step exists only in the download numbering, as step 7.
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Model;
                                this.ItemsToSyncAvailable = false;
                                this.CurrentSyncStep = 7;
                                break;

                            //DaldaVia SyncStep.DeleteDeadBlobs
                            case SyncStep.DeleteDeadBlobs:
                                this.CurrentSyncedItem = new SyncItem(null, Resources.Sync_BlobCleanupClient) { NumberOfChanges = 0 };
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_BlobCleanupClient;
                                this.ItemsToSyncAvailable = false;
                                
                                // Blob cleanup on the client is step 6 while uploading and step 13
                                // while downloading.
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges) this.CurrentSyncStep = 6;
                                else this.CurrentSyncStep = 13;
                                break;

                            //DaldaVia SyncStep.FlagDeadBlobs
                            case SyncStep.FlagDeadBlobs:
                                this.CurrentSyncedItem = new SyncItem(null, Resources.Sync_BlobCleanupServer) { NumberOfChanges = 0 };
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_BlobCleanupServer;
                                this.ItemsToSyncAvailable = false;
                                
                                // Flagging on the server is step 5 while uploading and step 14
                                // while downloading, so for both directions the two cleanup steps
                                // close the phase.
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges) this.CurrentSyncStep = 5;
                                else this.CurrentSyncStep = 14;
                                break;

                            //DaldaVia SyncStep.Data
                            case SyncStep.Data:
                                //Handle missing entities
                                if (this.SyncState == SyncOrchestratorState.DownloadingChanges)
                                {
                                    // While downloading, entities present in the current model but
                                    // missing from EntitiesToSync, matched by ElementGuid, are
                                    // appended on the UI thread so their changes can be
                                    // attributed.
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        GetEntitiesToSync().Where(e => EntitiesToSync.FirstOrDefault(s => s.ModelEntity.ElementGuid == e.Value.ElementGuid) == null).ToList().ForEach(e => this.EntitiesToSync.Add(new SyncItem(e.Value, e.Key)));
                                    }));
                                }

                                // Matched by entity name; entities with
                                // PersistBehavior.OneRowPerClient are never matched, so their
                                // changes are counted in ItemsSynced but credited to no item.
                                var modelEntity = this.EntitiesToSync.FirstOrDefault(s => s.ModelEntity.Name == p.EntityName && s.ModelEntity.PersistBehavior != PersistBehavior.OneRowPerClient);

                                if (modelEntity != null)
                                {
                                    if (this.SyncState == SyncOrchestratorState.UploadingChanges)
                                        this.CurrentSyncedItem = new SyncItem(modelEntity.ModelEntity, DaldaVia.UI.Common.Properties.Resources.Sync_Upload + " " + modelEntity.FriendlyName);
                                    else
                                        this.CurrentSyncedItem = new SyncItem(modelEntity.ModelEntity, DaldaVia.UI.Common.Properties.Resources.Sync_Download + " " + modelEntity.FriendlyName);
                                }

                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Updates;
                                // Data, tombstone and blob transfer steps show item counts; model
                                // and cleanup steps hide them.
                                this.ItemsToSyncAvailable = true;

                                // Data is step 2 while uploading and step 8 while downloading.
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges) this.CurrentSyncStep = 2;
                                else this.CurrentSyncStep = 8;
                                break;

                            //DaldaVia SyncStep.Tombstones
                            case SyncStep.Tombstones:


                                // Deletions use the same lookup rules as data, with a "deleted
                                // items" label on the item.
                                var modelEntityDeleted = this.EntitiesToSync.FirstOrDefault(s => s.ModelEntity.Name == p.EntityName && s.ModelEntity.PersistBehavior != PersistBehavior.OneRowPerClient);
                                
                                if (modelEntityDeleted != null)
                                {
                                    if (this.SyncState == SyncOrchestratorState.UploadingChanges)
                                        this.CurrentSyncedItem = new SyncItem(modelEntityDeleted.ModelEntity, DaldaVia.UI.Common.Properties.Resources.Sync_Upload + " " + Resources.Sync_DeletedItems + " " + modelEntityDeleted.FriendlyName);
                                    else
                                        this.CurrentSyncedItem = new SyncItem(modelEntityDeleted.ModelEntity, DaldaVia.UI.Common.Properties.Resources.Sync_Download + " " + Resources.Sync_DeletedItems + " " + modelEntityDeleted.FriendlyName);
                                }
                                
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Deletions;
                                this.ItemsToSyncAvailable = true;
                                
                                // Deletions are step 3 while uploading and step 9 while
                                // downloading.
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges) this.CurrentSyncStep = 3;
                                else this.CurrentSyncStep = 9;
                                break;

                            //DaldaVia SyncStep.ChunkDownloadOrUpload
                            case SyncStep.ChunkDownloadOrUpload:
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges)
                                    this.CurrentSyncedItem = new SyncItem(null, DaldaVia.UI.Common.Properties.Resources.Sync_Upload + " " + Resources.Sync_Blobs);
                                else
                                    this.CurrentSyncedItem = new SyncItem(null, DaldaVia.UI.Common.Properties.Resources.Sync_Download + " " + Resources.Sync_Blobs);
                                
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Blobs;
                                this.ItemsToSyncAvailable = true;
                                
                                // Blob transfer is step 4 while uploading and step 12 while
                                // downloading.
                                if (this.SyncState == SyncOrchestratorState.UploadingChanges) this.CurrentSyncStep = 4;
                                else this.CurrentSyncStep = 12;
                                break;

                            // The two internal cleanup steps have fixed numbers, 10 and 11,
                            // regardless of direction, and their items keep a null change count.
                            case SyncStep.DeleteDeadBlobsInternal:
                                this.CurrentSyncedItem = new SyncItem(null, Resources.Sync_DeadCleanupClient);
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Blobs;
                                this.ItemsToSyncAvailable = false;
                                
                                this.CurrentSyncStep = 10;
                                break;

                            case SyncStep.FlagDeadBlobsInternal:
                                this.CurrentSyncedItem = new SyncItem(null, Resources.Sync_DeadCleanupServer);
                                this.SyncStateDescription = operationDescription + " " + Resources.Sync_Blobs;
                                this.ItemsToSyncAvailable = false;
                                
                                this.CurrentSyncStep = 11;
                                break;
                        }

                        // Every step, including one matching no case, republishes the current
                        // description to the application service and to StatusMessageEvent
                        // subscribers.
                        this.ShowStatusMessage(this.SyncStateDescription + " ...", ref messageTask);
                        EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(this.SyncStateDescription, StatusMessageType.SyncStatus));
                    }
                };

                // Blocks this thread for the whole run; all the callbacks above are invoked during
                // this call.
                this.ClientDataContext.Sync(syncSettings);

                var syncFinishDateTime = DateTime.Now;

                var syncFinishMessage = string.Format(Resources.StatusMessage_SyncSuccessfullyFinished, syncFinishDateTime);
                
                this.ShowStatusMessage(syncFinishMessage, ref messageTask);
                EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(syncFinishMessage, StatusMessageType.SyncStatus));

                // Looks up by model entity name the items whose change count rose above zero; any
                // name not found leaves its variable null.
                var device = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "SYS_Device");
                var userDetail = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "APP_UserDetail");
                var chunk = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "SYS_Chunk");
                var timeSheet = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "APP_Timesheet");
                var templateQuery = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "APP_TemplateQuery");
                var formattingProfile = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "APP_FormattingProfile");
                var formattingProfileColor = SyncedEntities.FirstOrDefault(s => s.ModelEntity != null && s.ModelEntity.Name == "APP_FormattingProfileColor");

                // Flags combine per changed entity. Example: 3 timesheet changes and 1 device
                // change give Device | Timesheet; no matching changes give None.
                EntityObjectTypes changedData = EntityObjectTypes.None;

                if (device != null && (device.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.Device;

                if (userDetail != null && (userDetail.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.UserDetail;

                if (chunk != null && (chunk.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.Chunk;

                if (timeSheet != null && (timeSheet.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.Timesheet;

                if (templateQuery != null && (templateQuery.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.TemplateQuery;

                if (formattingProfile != null && (formattingProfile.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.FormattingProfile;

                if (formattingProfileColor != null && (formattingProfileColor.NumberOfChanges ?? 0) > 0)
                    changedData |= EntityObjectTypes.FormattingProfileColor;

                // The application service is notified with the flags before the finish event is
                // raised.
                DaldaViaApplication.Current.ExecuteService(s => s.OnSyncHasFinishedSuccessfully(changedData));
                
                this.SyncStateDescription = syncFinishMessage;
                this.SyncInProgress = false;

                // Subscribers run before the model refresh below and while SyncResultsAvailable is
                // still false.
                this.OnSyncFinished(SyncResult.Success);

                //Refresh individual models
                DataContextConnections.Default.FullDataContext.RefreshModel();

                // The version logged here follows the run, matching the start log line.
                Logger.Write(LogLevel.ReplicationInfo, "Sync has finished with version {0}.", this.ClientDataContext.DbClient.GetSyncConfig().CurrentVersion);
                this.SyncResultsAvailable = true;
            }
            catch (Exception e)
            {
                // HasError stays true until the next Sync resets it; the result defaults to Fail
                // unless a case below sets another.
                this.HasError = true;

                var innerResult = SyncResult.Fail;

                var versionCheckException = e as VersionCheckException;
                if (versionCheckException != null)
                {
                    // Only a version check that flags the client as outdated leads to an alert,
                    // and at most one per 24 hours.
                    if ((versionCheckException.InstallationComponentStatus & InstallationComponentStatus.ClientOutdated) == InstallationComponentStatus.ClientOutdated)
                    {
                        if (this.lastVersionOutdatedNotification == null ||
                            (DateTime.UtcNow - this.lastVersionOutdatedNotification.Value).TotalHours > 24)
                        {
                            // The alert runs on the dispatcher thread; it is centred on and owned
                            // by the main window when one exists, otherwise shown without an
                            // owner.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                if (System.Windows.Application.Current.MainWindow == null)
                                {
                                    RadWindow.Alert(Resources.DaldaviaApplication_ServerVersionNewerUpdateClientText);
                                }
                                else
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = Resources.DaldaviaApplication_ServerVersionNewerUpdateClientText,
                                        Owner = System.Windows.Application.Current.MainWindow,
                                        DialogStartupLocation = WindowStartupLocation.CenterScreen
                                    });
                                }
                            }));

                            this.lastVersionOutdatedNotification = DateTime.UtcNow;
                        }
                    }
                }

                // msgError carries the local failure time and is published and shown whichever
                // case applies below.
                var msgError = string.Format(Resources.StatusMessage_SyncFailed, DateTime.Now);
                Logger.Write(LogLevel.Error, e);

                // True sends the message as an error notification; the unavailable and
                // communication cases switch it to a plain status message.
                var isInTray = true;

                // The cases are checked in order and the first match wins; a deprecated client
                // keeps the generic description set earlier.
                if (e is DeprecatedSyncClientException)
                {
                    innerResult = SyncResult.DeprecatedSyncClient;
                }
                else if (e is RoutingServiceUnavailableException)
                {
                    innerResult = SyncResult.RoutingServiceUnavailable;
                    this.SyncStateDescription = Resources.StatusMessage_ManagementServiceNotAvailable;
                    isInTray = false;
                }
                else if (e is SqlException && (e as SqlException).Number == 53)
                {
                    innerResult = SyncResult.SqlServerUnavailable;
                    this.SyncStateDescription = Resources.StatusMessage_SqlServerUnavailable;
                    isInTray = false;
                }
                else if (e.InnerException != null && e.InnerException.Message.ToLower().Contains("is locked"))
                {
                    // check tenant or user locked status
                    if (e.InnerException.Message.ToLower().Contains("tenant"))
                    {
                        this.SyncStateDescription = string.Format("{0}\r\n\r\n{1}", msgError, Resources.StatusMessage_ServiceCommunicationError_TenantLocked);
                        innerResult = SyncResult.TenantLocked;
                    }
                    else
                    {
                        this.SyncStateDescription = string.Format("{0}\r\n\r\n{1}", msgError, Resources.StatusMessage_ServiceCommunicationError_UserLocked);
                        innerResult = SyncResult.UserLocked;
                    }
                }
                else if (e.InnerException != null && e.InnerException.Message.StartsWith("Invalid credentials for user"))
                {
                    EventAggregator.Instance.GetEvent<ResetPasswordEvent>().Publish(null);
                }
                else if (!connectionEstablished)
                {
                    innerResult = SyncResult.RoutingServiceUnavailable;
                    this.SyncStateDescription = Resources.StatusMessage_ServiceCommunicationError;
                    isInTray = false;
                }
                else
                {
                    if (e is ForeignKeyException)
                    {
                        this.SyncStateDescription = string.Format("{0}\r\n\r\n{1}", msgError, e.Message);

                        ForeignKeyException foreignKeyException = e as ForeignKeyException;

                        // The related object's uuid comes from the failing object's relation
                        // identifiers, keyed by the relation name.
                        Guid? entityUuid = foreignKeyException.EntityObject.RelationIdentifiers[foreignKeyException.Relation.Name];

                        this.InvalidRelationName = foreignKeyException.Relation.Name;
                        if (entityUuid != null)
                        {
                            this.InvalidRelationGuid = entityUuid; 
                        }

                        try
                        {
                            // With model entity Order and relation Customer this builds "From I In
                            // Order Where I.Customer.CustomerUuid = @RelationObjectUuid ..."; the
                            // doubled braces become literal braces in the query.
                            string query = string.Format("From I In {0} Where I.{1}.{1}Uuid = @RelationObjectUuid And HasChanged(I, @MinChangeTimestamp, @MaxChangeTimestamp, @SyncPartnerReplicaId) Select New With {{ .ObjectUuid = I.{0}Uuid, .DisplayValue = :DisplayValue(I), .ModelEntityName = '{0}' }}", foreignKeyException.EntityObject.ModelEntityName, foreignKeyException.Relation.Name);

                            // The parameters limit the result to objects that point at the missing
                            // object and changed between the first change anchor and the client
                            // version for the client replica.
                            var parameters = new QueryParameter[4];
                            parameters[0] = new QueryParameter("@RelationObjectUuid", entityUuid);
                            parameters[1] = new QueryParameter("@MinChangeTimestamp", foreignKeyException.FirstChangeAnchor);
                            parameters[2] = new QueryParameter("@MaxChangeTimestamp", foreignKeyException.ClientVersion);
                            parameters[3] = new QueryParameter("@SyncPartnerReplicaId", foreignKeyException.ClientReplicaId);

                            this.BrokenEntityObjects = this.ClientDataContext.Select(query, parameters).ToList();
                        }
                        catch (Exception ex)
                        {
                            // Failing to list the broken objects is only logged; the error report
                            // and SyncFinished still follow.
                            Logger.Write(LogLevel.Error, ex, "Could not find all entity objects with foreign key errors.");
                        }
                    }
                    else
                    {
                        this.SyncStateDescription = string.Format("{0}\r\n\r\n{1}", msgError, e.Message);
                    }
                }

                // Sent before the message is shown so subscribers see the failure together with
                // the notification.
                EventAggregator.Instance.GetEvent<StatusMessageEvent>().Publish(new StatusMessage(msgError, isInTray ? StatusMessageType.SyncErrorStatus : StatusMessageType.SyncStatus));

                if (isInTray)
                {
                    ShowErrorMessage(msgError, ref messageTask);
                }
                else
                {
                    ShowStatusMessage(msgError, ref messageTask);
                }

                this.OnSyncFinished(innerResult);
            }
            finally
            {
                // Runs on success, failure and exception alike, so the busy flags are always
                // cleared and the lock taken by TryEnter is released exactly once.
                if (Logger.LogLevel == LogLevel.ReplicationInfo)
                {
                    System.Runtime.Remoting.Messaging.CallContext.LogicalSetData("DaldaVia.Data.Sync.SessionId", null);
                }

                this.ItemsToSyncAvailable = false;
                this.SyncInProgress = false;
                Monitor.Exit(this.lockSync);                
            }
        }

        /// <summary>
        /// Copies nothing: the event field is checked and invoked directly with the given result.
        /// </summary>
        protected virtual void OnSyncFinished(SyncResult result)
        {
            if (this.SyncFinished != null)
            {
                this.SyncFinished(this, new SyncFinishedEventArgs(result));
            }
        }



        /// <summary>
        /// Must run on the UI thread because it clears and refills the bound collection in the
        /// order GetEntitiesToSync returns.
        /// </summary>
        private void LoadEntities()
        {
            this.EntitiesToSync.Clear();
            GetEntitiesToSync().ForEach(e => this.EntitiesToSync.Add(new SyncItem(e.Value, e.Key)));
        }

        /// <summary>
        /// Takes the model entities whose SyncBehavior is Data or DataAndUserSettings, drops
        /// SYS_Chunk when SkipChunks is true, and pairs each with its localized friendly name for
        /// the current UI culture, sorted by that name. A list of pairs allows equal names.
        /// </summary>
        private List<KeyValuePair<string, ModelEntityBase>> GetEntitiesToSync()
        {
            var entities = this.ClientDataContext.Model.Entities.Where(e => e.SyncBehavior == SyncContent.Data || e.SyncBehavior == SyncContent.DataAndUserSettings);

            if (this.SkipChunks)
            {
                entities = entities.Where(e => e.Name != "SYS_Chunk");
            }

            return entities.Select(e => new KeyValuePair<string, ModelEntityBase>(this.ClientDataContext.Localizer.GetLocalizedFriendlyName(e, System.Globalization.CultureInfo.CurrentUICulture), e)).OrderBy(e => e.Key).ToList();
        }

        /// <summary>
        /// Forwards the text to the application service's ShowSyncMessage.
        /// </summary>
        private void ShowStatusMessage(string message, ref Task lastTask)
        {
            DaldaViaApplication.Current.ExecuteService(
                s => s.ShowSyncMessage(message));
        }

        /// <summary>
        /// Forwards the text to the application service's ShowSyncErrorMessage.
        /// </summary>
        private void ShowErrorMessage(string message, ref Task lastTask)
        {
            DaldaViaApplication.Current.ExecuteService(
                s => s.ShowSyncErrorMessage(message));
        }

        /// <summary>
        /// A composed IRoutingService export takes precedence, the first one if several exist.
        /// Otherwise a proxy is built with the given credentials and the endpoint from the
        /// application settings.
        /// </summary>
        private IRoutingService CreateRoutingService(string userName, string password)
        {
            var services = CompositionCatalog.Current.GetExports<IRoutingService>();

            if (services.Count() > 0)
            {
                return services.First().Value;
            }
            else
            {
                var proxy = ManagementServiceProxy.Create(
                    userName, 
                    password,
                    DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointName,
                    DaldaViaApplication.Current.ApplicationSettings.ServiceEndpointAddress);

                // The lambda reads ChangePasswordFunction at call time, so later changes to that
                // function take effect.
                proxy.ChangeCredentialsFunction = r => DaldaViaApplication.Current.ChangePasswordFunction.Invoke(r);

                return proxy;
            }
        }

        /// <summary>
        /// Uses the first registered connection of the given type (First throws when there is
        /// none), clones it and replaces CreateSettings so every settings object it creates has
        /// IsSyncMode set.
        /// </summary>
        private DataContextConnection CreateAndInitializeDataContextConnection(ConnectionType type, bool initialize)
        {
            var defaultServerContextConnection = DataContextConnections.Current.First(dcc => dcc.ConnectionType == type);

            var connection = defaultServerContextConnection.Clone();
            var createSettings = new Func<DataContextConnection.Settings>(() =>
            {
                var settings = defaultServerContextConnection.CreateSettings();
                settings.DataContextSettings.IsSyncMode = true;
                return settings;
            });

            connection.CreateSettings = createSettings;

            if (initialize)
            {
                connection.InitializeOrThrow();
            }

            return connection;
        }

        /// <summary>
        /// Initialized connections are refreshed rather than recreated; the server context also
        /// runs its system batch checks first.
        /// </summary>
        private void PrepareDataContextConnections()
        {
            if (this.ClientDataContextConnection.Initialized)
            {
                this.ClientDataContext.RefreshModel();
            }
            else
            {
                this.ClientDataContextConnection.InitializeOrThrow();
            }

            if (this.ServerDataContextConnection.Initialized)
            {
                this.ServerDataContext.PerformSystemBatchChecks();
                this.ServerDataContext.RefreshModel();
            }
            else
            {
                this.ServerDataContextConnection.InitializeOrThrow();
            }            
        }

        /// <summary>
        /// Null until first read of SkipChunks, then fixed for this manager's lifetime.
        /// </summary>
        private bool? skipChunks;

        private bool SkipChunks
        {
            get
            {
                if (!this.skipChunks.HasValue)
                {                    
                    this.skipChunks = GetSkipChunkSync(this.ServerDataContextConnection.DataContext);
                }

                return this.skipChunks.Value;
            }
        }

        /// <summary>
        /// Precedence is the registry key, then a user-level property, then a global property, else
        /// false. Any exception is logged as a warning and also yields false.
        /// </summary>
        private bool GetSkipChunkSync(IDataContext dataContext)
        {
            try
            {
                string propertyName = "SkipSignalSynchronization";

                if (MagicKeyHelper.SkipSignalSynchronization)
                {
                    Logger.Write(LogLevel.ReplicationInfo, "Skipping signal syncing because of registry setting.");
                    return true;
                }

                // Without environment, global settings or current user nothing can be decided, so
                // chunks are not skipped.
                if (dataContext.Environment == null || dataContext.Environment.GlobalSettings == null || dataContext.Environment.CurrentUser == null)
                {
                    Logger.Write(LogLevel.ReplicationInfo, "Environment/GlobalSettings/CurrentUser empty - cannot determine signal sync skip settings.");
                    return false;
                }

                if (dataContext.Environment.CurrentUser.Entity.Properties.Contains(propertyName))
                {
                    // The as-cast gives null for a missing or non-boolean value, which falls
                    // through to the global setting.
                    var userLevelValue = dataContext.Environment.CurrentUser.GetMember(propertyName) as bool?;

                    if (userLevelValue != null)
                    {
                        Logger.Write(LogLevel.ReplicationInfo, "Setting SkipSignalSynchronization to {0} because of user setting.", userLevelValue.Value);
                        return userLevelValue.Value;
                    }
                }

                if (dataContext.Environment.GlobalSettings.Entity.Properties.Contains(propertyName))
                {
                    // Used only when no user-level value applied; a null here leads to the default
                    // false.
                    var globalLevelValue = dataContext.Environment.GlobalSettings.GetMember(propertyName) as bool?;

                    if (globalLevelValue != null)
                    {
                        Logger.Write(LogLevel.ReplicationInfo, "Setting SkipSignalSynchronization to {0} because of global setting.", globalLevelValue.Value);
                        return globalLevelValue.Value;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Warning, e, "Could not determine value for SkipSignalSynchronization.");
            }

            return false;


        }
    }
}
