/*
 * Keeps the shell status bar's bound state: application and sync messages, busy and sync-error
 * flags, a pending software update flag, and a count with a per-entity breakdown of local changes
 * not yet sent to the sync server. Status and version events from the event aggregator set these
 * properties on the UI dispatcher. In the "daldavia" suite, a five-minute timer, a finished sync
 * and a three-second debounce after data updates all call EvaluateUnsyncedChanges. That method
 * waits three seconds, counts changed and deleted rows on a background task, then publishes both
 * results together on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Linq;
using System.Windows.Threading;
using System.Globalization;
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.Threading.Tasks;

using DaldaVia.Common;
using DaldaVia.Common.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Shell.Properties;
using DaldaVia.Data;
using DaldaVia.Data.Sync;
using DaldaVia.Data.Database;

namespace DaldaVia.UI.Shell {
    /// <summary>
    /// With the Shared creation policy, the MEF container hands the same instance to every
    /// importer, so all status events land in one view model.
    /// </summary>
    [Export()]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ShellStatusBarViewModel : DaldaVia.UI.Common.Modularity.ViewModel {
        #region Variables

        private string applicationMessage;
        private string syncMessage;
        private bool versionUpdateAvailable;
        private bool applicationIsBusy;
        private bool hasSyncError;
        private int numberOfUnsyncedChanges;
        /// <summary>
        /// Starts empty rather than null, so a bound text shows nothing until the first evaluation
        /// finishes.
        /// </summary>
        private string unsyncedChanges = string.Empty;

        /// <summary>
        /// Debounce timer for data updates; it stays null outside the "daldavia" suite, like the
        /// other timer.
        /// </summary>
        private DispatcherTimer modelChangesTimer;

        /// <summary>
        /// Re-evaluates every five minutes even when no update or sync event arrives.
        /// </summary>
        private DispatcherTimer evaluateNumberOfChangesTimer;

        #endregion Variables

        #region Constructors

        public ShellStatusBarViewModel()
        {
            EventAggregator.Instance.GetEvent<StatusMessageEvent>().Subscribe(UpdateStatusMessage);

            EventAggregator.Instance.GetEvent<NewerVersionAvailableEvent>().Subscribe(delegate { VersionUpdateAvailable = true; });

            EventAggregator.Instance.GetEvent<UpdateSoftwareVersionEvent>().Subscribe(delegate { VersionUpdateAvailable = false; });

            // Outside this suite no timer or subscription triggers evaluation, so the unsynced
            // count stays at zero unless EvaluateUnsyncedChanges is called from elsewhere.
            if (GlobalApplicationResources.ApplicationSuiteName == "daldavia")
            {
                evaluateNumberOfChangesTimer = new DispatcherTimer();
                evaluateNumberOfChangesTimer.Interval = TimeSpan.FromMinutes(5);
                evaluateNumberOfChangesTimer.Tick += (sender, e) =>
                {
                    EvaluateUnsyncedChanges();
                };
                evaluateNumberOfChangesTimer.Start();

                EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Subscribe((e) =>
                {
                    // A null ConnectionType counts as a database change too, so updates that carry
                    // no connection type still trigger a recount.
                    if (e.ConnectionType == null || e.ConnectionType == ConnectionType.ReplicaDatabase || e.ConnectionType == ConnectionType.Database)
                    {
                        // Stop then Start resets the interval. With updates at 0 s, 1 s and 2 s,
                        // only one tick fires, at 5 s.
                        modelChangesTimer.Stop();
                        modelChangesTimer.Start();
                    }
                });

                EventAggregator.Instance.GetEvent<SyncFinishedEvent>().Subscribe((e) =>
                {
                    EvaluateUnsyncedChanges();
                });


                // Only the handler above reads this timer, so creating it after that subscription
                // works as long as no update event arrives during construction.
                modelChangesTimer = new DispatcherTimer();
                modelChangesTimer.Interval = new TimeSpan(0, 0, 0, 3, 0);
                modelChangesTimer.Tick += (sender, e) =>
                {
                    // Stopping inside the tick makes the timer fire once per burst instead of
                    // every three seconds.
                    modelChangesTimer.Stop();
                    EvaluateUnsyncedChanges();
                };
            }
        }

        #endregion Constructors

        #region Properties

        public string SyncMessage
        {
            get { return syncMessage; }
            set
            {
                syncMessage = value;
                OnPropertyChanged("SyncMessage");
            }
        }

        public bool ApplicationIsBusy
        {
            get { return applicationIsBusy; }
            set
            {
                applicationIsBusy = value;
                OnPropertyChanged("ApplicationIsBusy");
            }
        }

        public string ApplicationMessage
        {
            get { return applicationMessage; }
            set
            {
                applicationMessage = value;
                OnPropertyChanged("ApplicationMessage");
            }
        }

        public bool VersionUpdateAvailable
        {
            get { return versionUpdateAvailable; }
            set
            {
                versionUpdateAvailable = value;
                OnPropertyChanged("VersionUpdateAvailable");
            }
        }

        public bool HasSyncError
        {
            get { return hasSyncError; }
            set
            {
                hasSyncError = value;
                OnPropertyChanged("HasSyncError");
            }
        }

        public int NumberOfUnsyncedChanges
        {
            get { return numberOfUnsyncedChanges; }
            set
            {
                numberOfUnsyncedChanges = value;
                OnPropertyChanged("NumberOfUnsyncedChanges");
            }
        }

        public string UnsyncedChanges
        {
            get { return unsyncedChanges; }
            set
            {
                unsyncedChanges = value;
                OnPropertyChanged("UnsyncedChanges");
            }
        }

        /// <summary>
        /// Defaults to false, so EvaluateUnsyncedChanges does nothing until internal code sets
        /// this, even while the timers keep ticking.
        /// </summary>
        internal bool EnableUnsyncedChangeEvaluation { get; set; }

        #endregion Properties

        #region Methods

        public void UpdateStatusMessage(StatusMessage statusMessage)
        {
            // BeginInvoke queues the update on the UI thread without blocking the publisher, and
            // messages are applied in the order they are posted.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Message types not listed here are ignored. Info clears the busy flag, and a
                // progress message clears an earlier sync error.
                switch (statusMessage.MessageType)
                {
                    case StatusMessageType.ApplicationInfo:
                        {
                            ApplicationMessage = statusMessage.Message;
                            ApplicationIsBusy = false;
                        }; break;

                    case StatusMessageType.ApplicationIsBusy:
                        {
                            ApplicationMessage = statusMessage.Message;
                            ApplicationIsBusy = true;
                        }; break;

                    case StatusMessageType.SyncProgress:
                        {
                            HasSyncError = false;
                            SyncMessage = statusMessage.Message;
                        }; break;

                    case StatusMessageType.SyncFailed:
                        {
                            HasSyncError = true;
                            SyncMessage = statusMessage.Message;
                        };break;
                }
            }));
        }

        internal void EvaluateUnsyncedChanges()
        {
            // All three conditions are needed. Without an initialized client the call returns
            // without changing the current count.
            if (EnableUnsyncedChangeEvaluation && DataContextConnections.ApplicationClient != null && DataContextConnections.ApplicationClient.Initialized)
            {
                DataContextConnections.ApplicationClient.WithFullDataContext((dc) =>
                {
                    // The counting runs on a continuation after a three-second delay, so it stays
                    // off the UI thread and adds to the debounce wait.
                    Task.Delay(3000).ContinueWithWithCulture((t) =>
                    {
                        // These locals shadow the fields. Totals are built here and published
                        // together at the end, so bindings never show a partial count.
                        int numberOfUnsyncedChanges = 0;
                        int deletedObjectsCount = 0;
                        string unsyncedChanges = string.Empty;
                        // One open connection serves the anchor read and every count query for
                        // this run.
                        using (var conn = dc.DbClient.CreateAndOpenConnection())
                        {
                            TenantDatabaseVersion syncConfigValues = dc.DbClient.GetSyncConfig(conn);

                            // Without a server replica id nothing is published, and the previous
                            // count and text remain.
                            if (syncConfigValues.ServerReplicaId != null)
                            {
                                // Only data-synced, fully persisted entities not owned by the web
                                // server are counted. Sorting by localized name in the current UI
                                // culture keeps the breakdown lines in alphabetical order.
                                var unsyncedEntities = dc.Model.Entities.Where(e => e.SyncBehavior == SyncContent.Data &&
                                                        e.PersistBehavior == PersistBehavior.Full &&
                                                        e.Ownership != Ownership.WebServer).OrderBy(e => dc.Localizer.GetLocalizedFriendlyName(e, CultureInfo.CurrentUICulture)).ToList();

                                // Maps each entity id to the lowest version that has not been sent
                                // yet. Add throws if SYS_Entity holds the same id twice.
                                Dictionary<Guid, byte[]> lastSendAnchors = new Dictionary<Guid, byte[]>();
                                using (var command = conn.CreateCommand())
                                {
                                    command.CommandText = $"SELECT SYS_LastSentAnchor, SYS_EntityUuid FROM [SYS_Entity]";

                                    using (var reader = command.ExecuteReaderWithRetry(dc.DbClient.RetryStrategy))
                                    {
                                        while (reader.Read())
                                        {
                                            object value = reader.GetValue(0);

                                            byte[] lastSentAnchor = null;
                                            if (!Convert.IsDBNull(value) && value != null)
                                            {
                                                lastSentAnchor = (byte[])value;
                                            }
                                            else
                                            {
                                                // A null anchor becomes eight zero bytes, so after
                                                // the increment below its threshold is 1 and every
                                                // row with a version of at least 1 counts. A stored
                                                // anchor ending in 05 becomes one ending in 06.
                                                lastSentAnchor = new byte[8];
                                            }

                                            // The version number is calculate as the hex byte array value of an actual version number +1. 
                                            // So we have to reverse the array before we can increment it and than reverse it back.
                                            lastSentAnchor = BitConverter.GetBytes(BitConverter.ToUInt64(lastSentAnchor.Reverse().ToArray(), 0) + 1).Reverse().ToArray();

                                            Guid syncModelEntityId = reader.GetGuid(1);

                                            lastSendAnchors.Add(syncModelEntityId, lastSentAnchor);
                                        }
                                    }
                                }

                                foreach (var unsyncedEntity in unsyncedEntities)
                                {
                                    // The indexer throws KeyNotFoundException if a selected entity
                                    // has no SYS_Entity row, which ends this evaluation before
                                    // anything is published.
                                    var lastSentVersion = lastSendAnchors[unsyncedEntity.ElementGuid];
                                    int? numberOfChanges = 0;
                                    int? numberOfDataChanges = 0;

                                    // Closing brackets in the table name are doubled so the name
                                    // stays inside the quoted identifier. Rows whose
                                    // CurrentSyncSource is the server replica are excluded, and
                                    // the explicit IS NULL keeps local rows that a plain !=
                                    // comparison would drop.
                                    string query = $@"SELECT COUNT(1)
			FROM [{unsyncedEntity.Name.Replace("]", "]]")}] T1 
			WHERE T1.LastUpdateVersion >= @LastSentAnchor AND (T1.CurrentSyncSource != @ReplicaId OR T1.CurrentSyncSource IS NULL)";

                                    using (var command = conn.CreateCommand())
                                    {
                                        command.CommandText = query;

                                        var lastSentAnchorParam = command.CreateParameter();
                                        lastSentAnchorParam.ParameterName = "LastSentAnchor";
                                        lastSentAnchorParam.Value = lastSentVersion;
                                        command.Parameters.Add(lastSentAnchorParam);

                                        var replicIdParam = command.CreateParameter();
                                        replicIdParam.ParameterName = "ReplicaId";
                                        replicIdParam.DbType = DbType.Guid;
                                        replicIdParam.Value = syncConfigValues.ServerReplicaId.Value;
                                        command.Parameters.Add(replicIdParam);
                                        // COUNT(1) always returns a row, so the null check below
                                        // only guards the cast.
                                        numberOfChanges = (int?)command.ExecuteScalarWithRetry(dc.DbClient.RetryStrategy);
                                    }

                                    // Counts tombstones in SYS_Dead for this entity, using the
                                    // same anchor and replica filter as the table query.
                                    query = $@"SELECT COUNT(1)
			FROM SYS_Dead T1
			WHERE (
			T1.LastUpdateVersion >= @LastSentAnchor
			AND (
			T1.CurrentSyncSource != @ReplicaId
			OR T1.CurrentSyncSource IS NULL
			)
			)
			AND T1.Relation_SYS_DeadEntity = @EntityId";

                                    using (var command = conn.CreateCommand())
                                    {
                                        command.CommandText = query;

                                        var lastSentAnchorParam = command.CreateParameter();
                                        lastSentAnchorParam.ParameterName = "LastSentAnchor";
                                        lastSentAnchorParam.Value = lastSentVersion;
                                        command.Parameters.Add(lastSentAnchorParam);

                                        var replicIdParam = command.CreateParameter();
                                        replicIdParam.ParameterName = "ReplicaId";
                                        replicIdParam.DbType = DbType.Guid;
                                        replicIdParam.Value = syncConfigValues.ServerReplicaId.Value;
                                        command.Parameters.Add(replicIdParam);

                                        var entityIdParam = command.CreateParameter();
                                        entityIdParam.ParameterName = "EntityId";
                                        entityIdParam.DbType = DbType.Guid;
                                        entityIdParam.Value = unsyncedEntity.ElementGuid;
                                        command.Parameters.Add(entityIdParam);

                                        numberOfDataChanges = (int?)command.ExecuteScalarWithRetry(dc.DbClient.RetryStrategy);
                                    }

                                    // Each entity with changes adds one line, joined by CRLF. For
                                    // example, Orders with 3 and Customers with 1 give "Customers:
                                    // 1\r\nOrders: 3", and an entity with 0 adds no line.
                                    if (numberOfChanges != null)
                                    {
                                        numberOfUnsyncedChanges += numberOfChanges.Value;

                                        if (numberOfChanges.Value > 0)
                                        {
                                            if (!string.IsNullOrEmpty(unsyncedChanges))
                                            {
                                                unsyncedChanges += "\r\n";
                                            }
                                            string entityName = dc.Localizer.GetLocalizedFriendlyName(unsyncedEntity, CultureInfo.CurrentUICulture);

                                            unsyncedChanges += entityName + ": " + numberOfChanges.Value.ToString("0");
                                        }
                                    }
                                    // Deletions are only summed here. They appear as one combined
                                    // line after all entity lines, not per entity.
                                    if (numberOfDataChanges != null && numberOfDataChanges.Value > 0)
                                    {
                                        deletedObjectsCount += numberOfDataChanges.Value;
                                    }
                                }

                                // With 2 tombstones on top of 4 row changes, the total becomes 6
                                // and a final line shows the deleted-objects label with 2.
                                if (deletedObjectsCount > 0)
                                {
                                    numberOfUnsyncedChanges += deletedObjectsCount;

                                    if (!string.IsNullOrEmpty(unsyncedChanges))
                                    {
                                        unsyncedChanges += "\r\n";
                                    }
                                    unsyncedChanges += Resources.ShellStatusBar_DeletedObjects + ": " + deletedObjectsCount.ToString("0");
                                }

                                // The counting ran off the UI thread, so Invoke sets the bound
                                // properties on the dispatcher and waits until they are applied.
                                this.Dispatcher.Invoke(() =>
                                {
                                    this.NumberOfUnsyncedChanges = numberOfUnsyncedChanges;
                                    this.UnsyncedChanges = unsyncedChanges;
                                });
                            }
                        }
                    }).DebugWriteExceptions();
                });

            }
        }

        /// <summary>
        /// Only defers to the base class. Activation neither starts nor stops the timers, which
        /// keep running from construction on.
        /// </summary>
        protected internal override void OnActivated()
        {
            base.OnActivated();
        }

        protected internal override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        #endregion Methods
    }
}
