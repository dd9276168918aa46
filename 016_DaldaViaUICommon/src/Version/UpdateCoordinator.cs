/*
 * Brings a local SQL Server Compact database or a remote database up to date in two stages.
 * PerformUpdate installs missing system objects and entities, and PerformModelUpdate installs data
 * model features supplied by MEF feature providers. For a local database, the constructor first
 * takes an exclusive lock file next to the database file and holds it until Dispose. If that lock
 * was contended, no DbClient is created and the update methods cannot run on this instance.
 * Instances are created, updated and then disposed, which releases the database client and the
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DaldaVia.Common;
using System.Data.SqlServerCe;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Version.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Version
{
    public class UpdateCoordinator : IDisposable
    {
        /// <summary>
        /// The passed settings object is changed in place and kept for the later update calls.
        /// </summary>
        public UpdateCoordinator(DataContextSettings settings)
        {
            // Disable version checking for initial database schema creation to avoid call-in feature to be invoked too early, before missing objects have been installed.
            settings.PerformVersionCheck = false;
            settings.DbClientSettings.PerformVersionCheck = false;
            if (DaldaViaApplication.Current != null && DaldaViaApplication.Current.ApplicationSettings != null)
            {
                settings.DbClientSettings.UserAccountId = DaldaViaApplication.Current.ApplicationSettings.UserAccountId;
            }

            // When an SQL Compact database has not been locked by an application and a new application is launched, the updating SQL Compact database may be accessed by threads
            // before the update is complete, potentially causing the thread to crash on initialization.
            // This mechanism attempts to acquire an exclusive lock to the database for the duration of the update. If the lock cannot be obtained,
            // one or more applications are already holding a lock for the database, in which case the update will be postponed until the lock can be obtained.
            // When creating the update coordinator the next time, an update should be performed.
            if (settings.DataContextType == DataContextType.Local)
            {
                SqlCeConnectionStringBuilder sqlCeConnectionStringBuilder = new SqlCeConnectionStringBuilder(settings.DbClientSettings.ConnectionString);
                // The lock path is the data source plus a suffix. For example, a data source
                // ending in .sdf yields a sibling file ending in .sdf.updatelock.
                string lockFileName = sqlCeConnectionStringBuilder.DataSource + ".updatelock";
                try
                {
                    // Note that the lock is deleted when the file stream is disposed, see FileStream FileOptions DeleteOnClose
                    this.LockFile = new FileStream(lockFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                }
                catch (IOException ex)
                {
                    Logger.Write(LogLevel.Warning, ex, "Could not acquire update lock. Waiting for other update to complete.");
                    // Stays set even if a later retry succeeds, so any contention leaves this
                    // instance without a DbClient.
                    this.HasEncounteredConcurrentUpdate = true;
                    bool retriedAcquiringUpdateLock = false;
                    int retryCount = 0;
                    const int delayStepInSeconds = 2;
                    const int maximumDelayBeforeProceedingInSeconds = 600;
                    // 600 / 2 gives 300 attempts, one every 2 seconds. After the last failure the
                    // constructor continues with LockFile still null.
                    int maxRetries = maximumDelayBeforeProceedingInSeconds / delayStepInSeconds; // maximum wait 10 minutes (10*60/2 seconds)
                    do
                    {
                        Thread.Sleep(delayStepInSeconds * 1000);
                        retryCount++;
                        try
                        {
                            this.LockFile = new FileStream(lockFileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
                            Logger.Write(LogLevel.Info, "Successfully retried acquiring update lock - done waiting.");
                            retriedAcquiringUpdateLock = true;
                        }
                        catch (IOException ex2)
                        {
                            Logger.Write(LogLevel.Info, ex2, "Retried acquiring update lock.");
                        }
                    }
                    while (!retriedAcquiringUpdateLock && retryCount < maxRetries);
                }
            }

            this.DataContextSettings = settings;

            // DbClient stays null on contention, so PerformUpdate, PerformModelUpdate,
            // BeginTransaction and TryCommitTransaction can only be called when
            // HasEncounteredConcurrentUpdate is false.
            if (!this.HasEncounteredConcurrentUpdate)
            {
                this.DbClient = DbClient.Create(settings.DbClientSettings);
            }
        }

        public bool HasEncounteredConcurrentUpdate { get; private set; }

        /// <summary>
        /// Process-wide switch, combined with OR with the per-call flag in GetProviders.
        /// </summary>
        internal static bool ExcludeDaldaViaProgrammability { get; set; }

        private DbClient DbClient { get; set; }

        private FileStream LockFile { get; set; }

        private DataContextSettings DataContextSettings { get; set; }

        /// <summary>
        /// Flattens the features of every remaining provider into one materialized list, so each
        /// provider is queried once per call.
        /// </summary>
        public static IEnumerable<Feature> GetFeatures(string dataModelLanguage, bool excludeDaldaViaProgrammability = false)
        {
            var parameters = new FeatureProviderParameters();
            if (dataModelLanguage == "de" || dataModelLanguage == "en")
            {
                parameters.DataModelLanguage = dataModelLanguage;
            }
            else
            {
                // As default .Net FrameWork types are always displayed in English, System Entity DataFields are also English, so it is safe to default to English
                // This also avoids a crash "Generating model code: No field created for SystemEntityMetaClass"
                // when the installer passes a culture instead of a language code to this method.
                parameters.DataModelLanguage = "en";
                Logger.Write(LogLevel.Verbose, "Defaulting DataModelLanguage to 'en' during GetFeatures due to provided value '{0}'.", dataModelLanguage);
            }

            return GetProviders(excludeDaldaViaProgrammability).SelectMany(p => p.Value.GetFeatures(parameters)).ToList();
        }

        /// <summary>
        /// True when at least one provider survives the assembly filter; Any stops at the first
        /// one.
        /// </summary>
        public static bool FeatureCheckRequired(bool excludeDaldaViaProgrammability = false)
        {
            return GetProviders(excludeDaldaViaProgrammability).Any();
        }

        /// <summary>
        /// Runs three passes on the same DbClient. It installs missing system objects through a
        /// manager built on the bare client, then re-checks them through a manager built on a
        /// DataContext. Finally it installs, in system mode, whatever is still missing from the
        /// objects plus the system entities. The system objects go first so that the DataContext
        /// below is created over a database that already contains them.
        /// </summary>
        public void PerformUpdate()
        {
            Logger.Write(LogLevel.Info, "Perform update on {0}", this.DataContextSettings.DataContextType);
            IEnumerable<InstallationComponent> clientSchemaSystemObjects = DbClient.GetSystemObjectsInstallationComponents();
            IEnumerable<InstallationComponent> clientSchemaSystemEntities = DataContext.GetSystemEntitiesInstallationComponents();
            IEnumerable<InstallationComponent> clientSchemaFull = clientSchemaSystemObjects.Union(clientSchemaSystemEntities);

            InstallationManager installationManager = InstallationManager.Create(this.DbClient);
            IEnumerable<InstallationComponent> missing = installationManager.GetMissingComponents(clientSchemaSystemObjects, null);

            // Hack to install remaning objects in the case some objects are dependend on others further down the list
            if (missing.Any())
            {
                Logger.Write(LogLevel.Info, "UpdateCoordinator missing SystemObjects\r\n{0}", string.Join("\r\n", missing.Select(m => m.ComponentUuid.ToString())));
                installationManager.InstallMissingUpdateBatches(clientSchemaSystemObjects);
            }

            DataContext dataContext = DataContext.Create(new DataContextSettings
            {
                DataContextType = this.DataContextSettings.DataContextType,
                DbClient = this.DbClient,
                InstallMissingSystemEntities = false,
                PerformVersionCheck = false,
                AllowUnsignedScripts = true,
            });

            installationManager = InstallationManager.Create(dataContext, null, DaldaViaApplication.Current.DataModelLanguage);
            // Only logged; the full-set installation below covers these objects again.
            IEnumerable<InstallationComponent> stillMissing = installationManager.GetMissingComponents(clientSchemaSystemObjects, null);

            if (stillMissing.Any())
            {
                Logger.Write(LogLevel.Warning, "UpdateCoordinator still missing SytemObjects\r\n{0}", string.Join("\r\n", stillMissing.Select(m => m.ComponentUuid.ToString())));
            }


            missing = installationManager.GetMissingComponents(clientSchemaFull, null);

            if (missing.Any())
            {
                Logger.Write(LogLevel.Info, "UpdateCoordinator missing SytemObjects/Entities\r\n{0}", string.Join("\r\n", missing.Select(m => m.ComponentUuid.ToString())));
                // System mode is enabled only around the installation of the full set.
                dataContext.EnableSystemMode();
                installationManager.InstallMissingUpdateBatches(clientSchemaFull);
                dataContext.DisableSystemMode();
            }
        }

        public void PerformModelUpdate(bool excludeDaldaViaProgrammability = false)
        {
            this.PerformModelUpdate(DaldaViaApplication.Current.DataModelLanguage, excludeDaldaViaProgrammability);
        }

        /// <summary>
        /// For Local, it syncs the schema from the application server connection into the local
        /// database and installs the features, all in one transaction that is rolled back and
        /// rethrown on any exception. For Remote, it installs the features directly on the server
        /// context in system mode, with version checking on. Any other context type throws.
        /// </summary>
        public void PerformModelUpdate(string language, IEnumerable<Feature> features)
        {
            switch (this.DataContextSettings.DataContextType)
            {
                case DataContextType.Local:
                    var syncSettings = new DaldaVia.Data.SyncSettings();
                    // First throws InvalidOperationException when no ApplicationServer connection
                    // exists, which happens before any transaction is started.
                    syncSettings.ServerContext = DaldaVia.UI.Common.DataContextConnections.Current.First(dcc => dcc.ConnectionType == ConnectionType.ApplicationServer).FullDataContext;
                    syncSettings.CurrentUserAccountUuid = syncSettings.ServerContext.DbClient.UserAccountId;
                    syncSettings.SyncContent = DaldaVia.Data.Sync.SyncContent.Schema;
                    syncSettings.UseTransaction = true;
                    syncSettings.CurrentDeviceId = DaldaVia.UI.Common.DaldaViaApplication.Current.ApplicationSettings.DeviceId;
                    var upgradeDataContext = DataContext.Create(new DataContextSettings
                    {
                        DataContextType = this.DataContextSettings.DataContextType,
                        DbClient = this.DbClient,
                        InstallMissingSystemEntities = false,
                        PerformVersionCheck = false,
                        AllowUnsignedScripts = true,
                    });

                    // The transaction is begun on the shared DbClient, so Sync and the feature
                    // installation commit or roll back together.
                    upgradeDataContext.DbClient.BeginTransaction();

                    try
                    {
                        upgradeDataContext.Sync(syncSettings);
                        InstallationManager.Create(upgradeDataContext, null, language).ActivateAndInstallFeatures(features, ComponentInstallationOptions.None);
                        upgradeDataContext.DbClient.TryCommitTransaction();
                    }
                    catch (Exception)
                    {
                        upgradeDataContext.DbClient.RollbackTransaction();
                        throw;
                    }

                    break;
                case DataContextType.Remote:
                    var dataContext = DataContext.Create(new DataContextSettings
                    {
                        DataContextType = this.DataContextSettings.DataContextType,
                        DbClient = this.DbClient,
                        InstallMissingSystemEntities = false,
                        PerformVersionCheck = true,
                        AllowUnsignedScripts = true,
                    });

                    InstallationManager installationManager = InstallationManager.Create(dataContext, null, language);
                    dataContext.EnableSystemMode();
                    installationManager.ActivateAndInstallFeatures(features);
                    dataContext.DisableSystemMode();
                    break;
                default:
                    throw new InvalidOperationException("Cannot perform update on unknown context type.");
            }
        }

        /// <summary>
        /// Collects features for the given language and exclusion, then delegates. The overload
        /// without a language supplies the application's DataModelLanguage.
        /// </summary>
        public void PerformModelUpdate(string language, bool excludeDaldaViaProgrammability)
        {
            Logger.Write(LogLevel.Info, "Perform model update");

            IEnumerable<Feature> features = GetFeatures(language, excludeDaldaViaProgrammability);
            this.PerformModelUpdate(language, features);
        }

        /// <summary>
        /// Passes through to the DbClient, so it needs one to exist.
        /// </summary>
        public void BeginTransaction()
        {
            this.DbClient.BeginTransaction();
        }

        public bool TryCommitTransaction()
        {
            return this.DbClient.TryCommitTransaction();
        }

        /// <summary>
        /// The database client is released before the lock file is disposed; disposing the lock
        /// file deletes it and lets a waiting instance acquire it.
        /// </summary>
        public void Dispose()
        {
            if (this.DbClient != null)
            {
                this.DbClient.Dispose();
            }

            if (this.LockFile != null)
            {
                this.LockFile.Dispose();
            }
        }

        /// <summary>
        /// Exactly one assembly is always excluded: DaldaVia.Programmability when either flag is
        /// set, otherwise DaldaVia.UI.Common. Each export's Value is created to read its type.
        /// Example: with both flags false, a provider from DaldaVia.UI.Common is dropped and one
        /// from DaldaVia.Programmability is kept.
        /// </summary>
        private static IEnumerable<Lazy<IFeatureProvider>> GetProviders(bool excludeDaldaViaProgrammability)
        {
            var providers = CompositionCatalog.Current.GetExports<IFeatureProvider>();

            var excludedAssembly = ExcludeDaldaViaProgrammability || excludeDaldaViaProgrammability ? "DaldaVia.Programmability" : "DaldaVia.UI.Common";

            return providers.Where(p => p.Value.GetType().Assembly.GetName().Name != excludedAssembly);
        }
    }
}
