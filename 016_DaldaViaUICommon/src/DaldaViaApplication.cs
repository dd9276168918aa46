using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Upgrade;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// The running application as the UI, the signal tracker and the script runner share it: its
    /// settings, the data context connections it opens from them, the user, the routing service and
    /// the message service between the UI and the signal tracker.
    /// </summary>
    public class DaldaViaApplication : IDisposable
    {
        private const string SqlCompactProviderName = "System.Data.SqlServerCe.4.0";

        /// <summary>
        /// Connection types whose data context is the local database; every other type is opened on
        /// the server through the routing service.
        /// </summary>
        private static readonly ConnectionType[] LocalConnectionTypes =
        {
            // ApplicationClient stands for its other names too (Client, Processing, SignalTracker, Local).
            ConnectionType.ApplicationClient, ConnectionType.ClientOffline, ConnectionType.WorkManager,
            ConnectionType.Automatic, ConnectionType.ReplicaDatabase
        };

        private static readonly DaldaViaApplication current = new DaldaViaApplication();

        private readonly DaldaViaApplicationMessageService messageService = new DaldaViaApplicationMessageService();

        private readonly HashSet<DataContextConnection> upgradedConnections = new HashSet<DataContextConnection>();

        private DataContextConnection[] impersonatedConnections;

        public static DaldaViaApplication Current
        {
            get { return current; }
        }

        public DaldaViaApplicationSettings ApplicationSettings { get; set; }

        /// <summary>
        /// The language of the tenant's data model, as the routing service reports it; null until a
        /// server connection has been opened.
        /// </summary>
        public string DataModelLanguage { get; set; }

        /// <summary>
        /// Asked for new credentials when the routing service rejects the stored ones.
        /// </summary>
        public Func<IRoutingService, Credentials> ChangePasswordFunction { get; set; }

        public DateTime LastUserInteraction { get; set; }

        public NotifyIcon NotifyIcon { get; set; }

        /// <summary>
        /// The user detail of the first open connection.
        /// </summary>
        public EntityObject User
        {
            get
            {
                var connection = DataContextConnections.Current.FirstOrDefault(c => c.Initialized);
                if (connection == null || connection.DataContext.Environment == null)
                {
                    return null;
                }

                return connection.DataContext.Environment.CurrentUser;
            }
        }

        /// <summary>
        /// The user account impersonated by an administrator, or null.
        /// </summary>
        public Guid? ImpersonatedUser { get; private set; }

        /// <summary>
        /// Loads (and decrypts) the stored settings.
        /// </summary>
        public void InitializeSettings()
        {
            this.ApplicationSettings = new DaldaViaApplicationSettings();
        }

        /// <summary>
        /// Adds a connection for each of createTypes not yet present, then opens
        /// those of initializeTypes; the first of these becomes the default connection. False when a
        /// connection could not be opened.
        /// </summary>
        public bool InitializeDataContext(bool interactive, ConnectionType[] createTypes, ConnectionType[] initializeTypes, bool initialConfiguration = false)
        {
            foreach (var type in createTypes)
            {
                if (!DataContextConnections.Current.Any(c => c.ConnectionType == type))
                {
                    DataContextConnections.Current.Add(this.CreateConnection(type));
                }
            }

            foreach (var type in initializeTypes)
            {
                var connection = DataContextConnections.Current.First(c => c.ConnectionType == type);
                if (type == initializeTypes[0])
                {
                    DataContextConnections.Default = connection;
                }

                if (!connection.Initialize(interactive, initialConfiguration))
                {
                    return false;
                }
            }

            this.InitializeBlobEncryption();
            return true;
        }

        /// <summary>
        /// Unlocks the blob encryption key of every open full data context.
        /// </summary>
        public void InitializeBlobEncryption()
        {
            foreach (var connection in DataContextConnections.Current.Where(c => c.Initialized))
            {
                connection.WithFullDataContext(this.InitializeBlobEncryption);
            }
        }

        /// <summary>
        /// The user account keeps its blob encryption key encrypted with a key derived from the signal
        /// data password; the settings keep that derived key. Without either, blobs stay unencrypted.
        /// </summary>
        public void InitializeBlobEncryption(DataContext dataContext)
        {
            var protectionKey = this.ApplicationSettings.BlobEncryptionKeyProtectionKey;
            var user = dataContext.Environment == null ? null : dataContext.Environment.CurrentUser;
            var userAccount = user == null ? null : user.GetMember("UserAccount") as EntityObject;
            var protectedKey = userAccount == null ? null : userAccount.GetMember("BlobEncryptionKey") as byte[];
            if (protectionKey != null && protectedKey != null)
            {
                dataContext.DbClient.BlobEncryptionKey = EncryptionHelper.Decrypt(protectedKey, protectionKey);
            }
        }

        /// <summary>
        /// An exported routing service comes first (the first of several); otherwise the management
        /// service at the configured endpoint.
        /// </summary>
        public IRoutingService CreateRoutingService()
        {
            var service = CompositionCatalog.Current.GetExports<IRoutingService>().FirstOrDefault();
            if (service != null)
            {
                return service.Value;
            }

            var proxy = ManagementServiceProxy.Create(
                this.ApplicationSettings.ServiceUser,
                this.ApplicationSettings.ServicePassword,
                this.ApplicationSettings.ServiceEndpointName,
                this.ApplicationSettings.ServiceEndpointAddress);
            proxy.ChangeCredentialsFunction = r => this.ChangePasswordFunction(r);
            return proxy;
        }

        /// <summary>
        /// Hosts the message service the other program (UI or signal tracker) calls.
        /// </summary>
        public void StartMessageService()
        {
            if (!this.messageService.IsRunning)
            {
                this.messageService.StartService();
            }
        }

        /// <summary>
        /// Calls the message service of the other program; nothing happens when it does not run.
        /// </summary>
        public void ExecuteService(Action<IApplicationMessageService> serviceAction)
        {
            this.messageService.ExecuteService(serviceAction);
        }

        public void ExecuteService<T>(Action<T> serviceAction) where T : class, IApplicationMessageService
        {
            this.messageService.ExecuteService(s => serviceAction((T)s));
        }

        public void BeginImpersonate(Guid userAccountId, DataContextConnection[] connections)
        {
            foreach (var connection in connections)
            {
                connection.WithFullDataContext(dc => dc.BeginImpersonateUser(userAccountId));
            }

            this.impersonatedConnections = connections;
            this.ImpersonatedUser = userAccountId;
        }

        public void EndImpersonate()
        {
            foreach (var connection in this.impersonatedConnections ?? new DataContextConnection[0])
            {
                connection.WithFullDataContext(dc => dc.EndImpersonateUser());
            }

            this.impersonatedConnections = null;
            this.ImpersonatedUser = null;
        }

        /// <summary>
        /// Stops the message service and closes every connection.
        /// </summary>
        public void Dispose()
        {
            this.messageService.StopService();
            foreach (var connection in DataContextConnections.Current.Where(c => c.Initialized))
            {
                connection.DataContext.Dispose();
                connection.DataContext = null;
            }

            DataContextConnections.Current.Clear();
        }

        private DataContextConnection CreateConnection(ConnectionType type)
        {
            return new DataContextConnection
            {
                ConnectionType = type,
                // The two connections have several names (ConnectionType); the calendar looks the local one up as "Client".
                Name = type == ConnectionType.Client ? "Client" : type == ConnectionType.Server ? "Server" : type.ToString(),
                CreateSettings = LocalConnectionTypes.Contains(type) ? (Func<DataContextConnection.Settings>)this.CreateLocalSettings : this.CreateServerSettings,
                VersionCheckFailed = this.UpgradeDatabase,
            };
        }

        /// <summary>
        /// The local database file of the settings, opened with the version check on.
        /// </summary>
        private DataContextConnection.Settings CreateLocalSettings()
        {
            var settings = this.ApplicationSettings;
            return new DataContextConnection.Settings
            {
                UserAccountUuid = settings.UserAccountId,
                DataContextSettings = new DataContextSettings
                {
                    DataContextType = DataContextType.Client,
                    PerformVersionCheck = true,
                    DbClientSettings = new DbClientSettings
                    {
                        ProviderName = SqlCompactProviderName,
                        ConnectionString = settings.ClientConnectionString,
                        TenantSchema = settings.ServerDatabaseSchema,
                        UserAccountId = settings.UserAccountId,
                        PerformVersionCheck = true,
                    },
                },
            };
        }

        /// <summary>
        /// The tenant database the routing service names for the stored credentials.
        /// </summary>
        private DataContextConnection.Settings CreateServerSettings()
        {
            var settings = this.ApplicationSettings;
            var connectionInformation = this.CreateRoutingService().GetConnectionInformation(settings.ServiceUser, settings.ServicePassword);
            if (!string.IsNullOrEmpty(connectionInformation.DataModelLanguage))
            {
                this.DataModelLanguage = connectionInformation.DataModelLanguage;
            }

            // A tenant database that is a file on this machine (the management service's stand-in) is a SQL Server
            // Compact database, shared by the tenant's users and so not encrypted with one account's key.
            var dataContextSettings = DataContext.GetSettings(connectionInformation, null);
            if (File.Exists(new System.Data.SqlClient.SqlConnectionStringBuilder(connectionInformation.ConnectionString).DataSource))
            {
                dataContextSettings.DbClientSettings.ProviderName = SqlCompactProviderName;
                dataContextSettings.DbClientSettings.ConnectionString = connectionInformation.ConnectionString;
                dataContextSettings.DbClientSettings.SkipDatabaseEncryption = true;
            }

            return new DataContextConnection.Settings
            {
                DataContextSettings = dataContextSettings,
                UserAccountUuid = connectionInformation.UserAccountId,
                IsTenantAdmin = connectionInformation.IsTenantAdmin,
            };
        }

        /// <summary>
        /// A database that lacks what these binaries bring (system objects, entities, features) is
        /// brought up to date, shown to the registered upgrade observer when interactive; true lets
        /// the connection open again. Each connection is upgraded once: a database the upgrade did
        /// not bring up to date (e.g. one newer than the binaries) fails its next check for good.
        /// </summary>
        private bool UpgradeDatabase(DataContextConnection connection, bool interactive, InstallationComponentStatus status, bool initialConfiguration)
        {
            if ((status & (InstallationComponentStatus.BinariesContainsMore | InstallationComponentStatus.BinariesContainsMoreMandatory)) == 0
                || (status & InstallationComponentStatus.ClientOutdated) != 0
                || !this.upgradedConnections.Add(connection))
            {
                return false;
            }

            var language = this.DataModelLanguage ?? "en";
            var features = UpdateCoordinator.FeatureCheckRequired() ? UpdateCoordinator.GetFeatures(language).ToList() : new List<Feature>();
            var observer = interactive ? UpgradeHelper.Observer : null;
            if (observer != null)
            {
                var steps = new[] { new KeyValuePair<Guid, string>(Guid.Empty, connection.Name) };
                observer.ShowUpgradeDialog(steps.Concat(features.Select(f => new KeyValuePair<Guid, string>(f.ComponentUuid, f.InvariantFriendlyName))));
            }

            try
            {
                using (var coordinator = new UpdateCoordinator(connection.CreateSettings().DataContextSettings))
                {
                    // Another program holds the database for its own upgrade, which is done now.
                    if (coordinator.HasEncounteredConcurrentUpdate)
                    {
                        return true;
                    }

                    coordinator.PerformUpdate();
                    if (observer != null)
                    {
                        observer.Done(Guid.Empty);
                    }

                    if (features.Any())
                    {
                        // A local database takes the model of the application server.
                        var server = DataContextConnections.ApplicationServer;
                        if (server != null && !server.Initialized)
                        {
                            server.InitializeOrThrow(interactive);
                        }

                        coordinator.PerformModelUpdate(language, features);
                        features.ForEach(f => { if (observer != null) observer.Done(f.ComponentUuid); });
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex, "Upgrade of the database failed.");
                if (observer != null)
                {
                    observer.Failed(null, ex.Message);
                }

                return false;
            }
            finally
            {
                if (observer != null)
                {
                    observer.WaitForClosingDialog();
                }
            }
        }
    }
}
