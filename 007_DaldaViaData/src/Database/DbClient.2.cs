/*
 * Base class for all database clients. The static factory picks a provider, repairs or converts
 * SQL Server Compact files, installs or checks system objects and attaches blob storage. Queries
 * are validated against the model, turned into SQL and read back as entity objects, and further
 * helpers cover sync bookkeeping (versions, anchors, client registrations), schema constraints,
 * installation records and localization. Nearly every helper locks dbConnectionLockObject, calls
 * GetConnection, binds CurrentTransaction and ends with ReleaseConnection, and a nested
 * transaction counter keeps the one shared connection open until the outermost commit or rollback.
 * An outermost commit or rollback after blob writes wakes a background thread that deletes
 * orphaned blobs over connections of its own.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xaml;
using System.Xml;
using DaldaVia.Common;
using DaldaVia.Common.Database;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.Database.StringTemplates.SubTemplates;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Properties;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Sync;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Abstract treat for all <see cref="DbClient" /> implementations.
    /// </summary>
    public abstract partial class DbClient : IDisposable
    {
        /// <summary>
        /// Guards the shared databaseConnection, currentTransaction and TransactionCount; helpers
        /// lock it around each GetConnection/ReleaseConnection pair. Monitor locks are reentrant,
        /// so a helper that calls another locking helper on the same thread (RegisterClient calling
        /// GetActiveSyncClient, or a helper calling the public TryCommitTransaction) does not
        /// deadlock.
        /// </summary>
        private readonly object dbConnectionLockObject = new object();
        /// <summary>
        /// Auto-reset signal that wakes the background blob cleanup worker. Several Set calls
        /// before the worker waits again collapse into one wake-up, which is enough because one
        /// wake-up keeps querying until no garbage rows remain.
        /// </summary>
        private readonly AutoResetEvent blobGarbageSignalEvent = new AutoResetEvent(false);
        /// <summary>
        /// Serializes creating and clearing blobGarbageCleanupWorkerThread, so at most one worker
        /// thread is started at a time.
        /// </summary>
        private readonly object blobGarbageCleanupWorkerThreadLockObject = new object();
        /// <summary>
        /// Splits scripts on a "go" separator with whitespace on both sides, in any letter case.
        /// For example "CREATE TABLE A (X INT)\nGO\nCREATE TABLE B (Y INT)" yields two blocks. A
        /// separator at the very start or end of the text without whitespace on both sides is not
        /// matched, and any standalone word "go" surrounded by whitespace splits the text too.
        /// </summary>
        private readonly Regex regex = new Regex(@"\sgo\s", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Cached result of GetForeignKeyConstraints, read through ForeignKeyConstraintNames
        /// together with the UTC time of the last fetch below.
        /// </summary>
        private IEnumerable<string> foreignKeyConstraintNames;
        private DateTime? lastForeignKeyConstraintNamesFetchDate;
        private bool disposed;
        private DbProviderFactory dbFactory;
        private string dbConnectionString;
        /// <summary>
        /// The single shared connection: null until GetConnection creates it, and null again after
        /// ReleaseConnection or Dispose disposes it.
        /// </summary>
        private DbConnection databaseConnection;
        /// <summary>
        /// The one provider transaction behind every nesting level; it is created when
        /// TransactionCount goes from 0 to 1 and cleared when the outermost level commits or rolls
        /// back.
        /// </summary>
        private DbTransaction currentTransaction;
        /// <summary>
        /// Set by ExecuteOperation and by SaveObject for entities with blob properties; an
        /// outermost commit or rollback starts blob cleanup only when it is true, then resets it to
        /// false.
        /// </summary>
        private bool blobWriteAccessInCurrentTransaction;
        private DbSchemaAdapter dbSchemaAdapter;
        private DbDataAdapter dbDataAdapter;
        /// <summary>
        /// True while DeserializeModel runs, and ExecuteOperation does nothing meanwhile. It is an
        /// instance field, so it suppresses operations issued on this client from any thread during
        /// that time.
        /// </summary>
        private bool objectInDeserializingMode;
        /// <summary>
        /// Background worker created on demand by InitiateBlobCleanup; Dispose stops it by setting
        /// the end flag below, signalling the event and joining the thread.
        /// </summary>
        private Thread blobGarbageCleanupWorkerThread;
        private bool blobGarbageCleanupWorkerEndFlag;
        private string connectionName;
        /// <summary>
        /// Backing field for BlobEncryptionKey; it is also passed to each
        /// QueryResultDeserialization built by the select paths.
        /// </summary>
        private byte[] blobEncryptionKey;

        /// <summary>
        /// Uuids of installed installation batches, filled by Create from the settings cache or
        /// from the database. HasBatchInstalled answers from this set, and DeserializeModel hands
        /// that check to the model deserializer.
        /// </summary>
        private HashSet<Guid> installedBatches;

        /// <summary>
        /// initializes this instance.
        /// </summary>
        /// <param name="settings">The db client settings.</param>
        /// <param name="factory">The Db providing factory object.</param>
        /// <param name="dbDataAdapter">The translator from model engine actions to SQL code.</param>
        /// <param name="requiresVersionParameter">Whether the stored procedures require versioning</param>
        internal DbClient(
            DbClientSettings settings, 
            DbProviderFactory factory, 
            DbDataAdapter dbDataAdapter,
            bool requiresVersionParameter)
        {
            // GetConnectionString is virtual and is called from this constructor, so a derived
            // override runs before the derived constructor body and may rely only on its settings
            // argument, not on fields the derived class assigns later.
            dbFactory = factory;
            dbConnectionString = GetConnectionString(settings);
            // The schema adapter wraps the same data adapter instance that is stored below;
            // requiresVersionParameter is only passed through to it.
            dbSchemaAdapter = new DbSchemaAdapter(dbDataAdapter, requiresVersionParameter);
            this.dbDataAdapter = dbDataAdapter;
            TenantSchema = settings.TenantSchema;
            blobWriteAccessInCurrentTransaction = false;
            // Blob cleanup after outermost commits and rollbacks starts enabled; callers can
            // switch it off through the internal property.
            CleanupBlobGarbageCollection = true;
        }

        /// <summary>
        /// Delegate for the BlobGarbageCleanupFinished event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        public delegate void BlobGarbageCleanupWorkerFinished(Object sender, EventArgs e);

        /// <summary>
        /// Occurs when the underlying database has finished the cleanup. operation.
        /// </summary>
        public event BlobGarbageCleanupWorkerFinished BlobGarbageCleanupFinished;

        /// <summary>
        /// Selects which template GetAnchor and SetAnchor run; both anchor kinds share a single
        /// code path in each of those methods.
        /// </summary>
        private enum AnchorType
        {
            LastSentAnchor = 0,
            LastReceivedAnchor = 1
        }

        /// <summary>
        /// Gets a value indicating whether the current DbClient supports table valued parameters.
        /// </summary>
        public abstract bool SupportsTableValuedParameters { get; }

        /// <summary>
        /// Gets a value indicating whether the current DbClient supports the nocheck constraint option.
        /// </summary>
        public abstract bool SupportsNoCheckConstraint { get; }

        /// <summary>
        /// Gets the statistics text.
        /// </summary>
        internal abstract string StatisticsText { get; }

        /// <summary>
        /// Gets the statistics text including the queries.
        /// </summary>
        internal abstract string StatisticsTextWithQueries { get; }

        /// <summary>
        /// Gets or sets the tenant schema to use for database tables
        /// </summary>
        public string TenantSchema { get; private set; }

        /// <summary>
        /// Gets or sets the blob storage.
        /// </summary>
        internal BlobStorage BlobStorage { get; set; }

        /// <summary>
        /// Gets or sets the database connection mode.
        /// </summary>
        /// <value>
        /// The database connection mode.
        /// </value>
        public DatabaseConnectionMode DatabaseConnectionMode
        {
            // Create sets CloseAndReopen for SQL Server and KeepOpen for SQL Server Compact.
            // ReleaseConnection reads it to decide whether the shared connection is disposed after
            // each helper call.
            get;
            set;
        }

        internal string ConnectionString
        {
            // Returns the string produced by GetConnectionString during construction, which may
            // differ from settings.ConnectionString (the SQL Server version adds keywords).
            get { return dbConnectionString; }
        }

        internal DbProviderFactory DbFactory
        {
            get { return dbFactory; }
        }

        /// <summary>
        /// Gets the current transaction nesting level: 0 denotes no open transaction; values greater than 0 denote the nesting depth.
        /// </summary>
        public int TransactionCount { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not to clean up the blob garbage collection.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cleanup is enabled; otherwise, <c>false</c>.
        /// </value>
        internal bool CleanupBlobGarbageCollection { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the query is dumpend to the log.
        /// </summary>
        /// <value>
        ///   <c>true</c> if sql code should be written into log; otherwise, <c>false</c>.
        /// </value>
        internal bool DumpFullQueryToLog { get; set; }

        internal DbDataAdapter DbDataAdapter
        {
            get { return dbDataAdapter; }
        }

        internal DbSchemaAdapter DbSchemaAdapter
        {
            get { return dbSchemaAdapter; }
        }

        /// <summary>
        /// Gets or sets the name of the connection.
        /// </summary>
        /// <value>
        /// The name of the connection.
        /// </value>
        public string ConnectionName
        {
            // A name set explicitly wins. Otherwise the connection string is parsed and its Server
            // value, or failing that its Data Source value, is returned; for
            // "Server=dbhost;Database=x" the result is "dbhost". With neither key, or with no
            // connection string at all, the result is an empty string rather than null.
            get
            {
                if (string.IsNullOrEmpty(connectionName))
                {
                    if (!string.IsNullOrEmpty(ConnectionString))
                    {
                        var sqlConnectionStringBuilder = new DbConnectionStringBuilder();
                        sqlConnectionStringBuilder.ConnectionString = ConnectionString;

                        if (sqlConnectionStringBuilder.ContainsKey("Server"))
                        {
                            return sqlConnectionStringBuilder["Server"].ToString();
                        }

                        if (sqlConnectionStringBuilder.ContainsKey("Data Source"))
                        {
                            return sqlConnectionStringBuilder["Data Source"].ToString();
                        }
                    }
                }
                else
                {
                    return connectionName;
                }

                return string.Empty;
            }
            set { connectionName = value; }
        }

        /// <summary>
        /// Gets or sets the blob encryption key.
        /// If set to null, blob encryption will be disabled.
        /// </summary>
        /// <value>
        /// The blob encryption key.
        /// </value>
        /// <exception cref="ArgumentException">Thrown when blob encryption key is not 32 Byte.</exception>
        public byte[] BlobEncryptionKey
        {
            get
            {
                return blobEncryptionKey;
            }
            set
            {
                // Only null or exactly 32 bytes pass; a 16-byte array throws and leaves the old
                // key in place. The new key is then handed to BlobStorage and DbDataAdapter where
                // they exist, so setting it before BlobStorage is created reaches only the adapter
                // and the backing field.
                if (value != null && value.Length != 32)
                {
                    throw new ArgumentException("Blob encryption key must be 32 Bytes long or null to disable encryption support.");
                }

                blobEncryptionKey = value;

                if (BlobStorage != null)
                {
                    BlobStorage.BlobEncryptionKey = value;
                }

                if (DbDataAdapter != null)
                {
                    DbDataAdapter.BlobEncryptionKey = value;
                }
            }
        }

        /// <summary>
        /// The user account id
        /// </summary>
        public Guid UserAccountId { get; private set; }

        /// <summary>
        /// Gets or sets the currently used <see cref="RetryStrategy"/>.
        /// </summary>
        internal RetryStrategy RetryStrategy { get; private set; }

        /// <summary>
        /// Gets or sets the current user's culture.
        /// </summary>
        internal CultureInfo CurrentUserCulture { get; set; }

        #region Static Factory 
        /// <summary>
        /// Creates a new <see cref="DbClient" /> instance based in additional parameters.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>
        /// Returns an instance of <see cref="DbClient" />.
        /// </returns>
        /// <exception cref="System.ArgumentException">Thrown if the provider name is unknwon.</exception>
        public static DbClient Create(DbClientSettings settings)
        {
            DbClient client;

            // The provider name decides the concrete client class; any name other than the two
            // listed here throws ArgumentException before any connection is opened.
            switch (settings.ProviderName)
            {
                case "System.Data.SqlClient":
                    // SQL Server clients dispose the shared connection after every helper call and
                    // use the settings' retry strategy, or a HandleSqlAzure-based strategy when
                    // the settings give none.
                    client = new SqlDbClient(settings, settings.TenantSchema);
                    client.DatabaseConnectionMode = DatabaseConnectionMode.CloseAndReopen;
                    client.RetryStrategy = settings.RetryStrategy ?? new RetryStrategy(RetryStrategy.HandleSqlAzure, 3, null);
                    break;

                case "System.Data.SqlServerCe.4.0":
                    client = new SqlCompactDbClient(settings, settings.TenantSchema);
                    // The compact retry strategy is built from the client itself, so it can only
                    // be created after the client exists.
                    client.RetryStrategy = settings.RetryStrategy ?? new SqlCompactRetryStrategy((SqlCompactDbClient)client);

                    // Check for encrypted sql ce database; if it is encrypted, we get an exception during coonnection open
                    try
                    {
                        // Opening the connection once here surfaces file-level problems during
                        // Create. The catch maps three native error codes to recovery paths that
                        // each end with a fresh client on the repaired or converted file; any
                        // other native error is logged and rethrown.
                        client.GetConnection();
                    }
                    catch (SqlCeException amsEx)
                    {
                        if (amsEx.NativeError == 25028)
                        {
                            // Convert the plain text database file into an encrypted file
                            var connectionStringBuilder = new SqlCeConnectionStringBuilder(client.GetConnectionString(settings));
                            // Source connection string for the conversion: the existing file is
                            // opened with encryption off, without password and in exclusive mode,
                            // so it can be read as the plain file it is.
                            connectionStringBuilder.Encrypt = false;
                            connectionStringBuilder.Remove("Password");
                            connectionStringBuilder.FileMode = "Exclusive";
                            string convertedConnectionString = connectionStringBuilder.ConnectionString;
                            string dataSource = connectionStringBuilder.DataSource;
                            // For a data source "data\app.tic", the encrypted copy is written to
                            // "data\app.conversion.tic" and the untouched original is later kept
                            // as "data\app.preEncryption.tic".
                            string newDataSource = dataSource.Replace(".tic", ".conversion.tic");
                            string originalDataSource = dataSource.Replace(".tic", ".preEncryption.tic");

                            // Target connection string: the original settings, including
                            // encryption and password, pointed at the conversion file. Compact
                            // writes the verified database there, which produces the encrypted
                            // copy.
                            connectionStringBuilder.ConnectionString = client.GetConnectionString(settings);
                            connectionStringBuilder.DataSource = connectionStringBuilder.DataSource.Replace(dataSource, newDataSource);
                            connectionStringBuilder.FileMode = "Exclusive";
                            string encryptingConnectionString = connectionStringBuilder.ConnectionString;

                            using (var ceEngine = new SqlCeEngine(convertedConnectionString))
                            {
                                // Enhanced verification must pass before any file is touched; a
                                // source that fails it is logged and Create throws with no file
                                // renamed.
                                if (ceEngine.Verify(VerifyOption.Enhanced))
                                {
                                    ceEngine.Compact(encryptingConnectionString);
                                }
                                else
                                {
                                    Logger.Write(LogLevel.Severe, Resource.DbClient_DbCorrupt);
                                    throw new Exception(Resource.DbClient_DbCorrupt);
                                }
                            }

                            // The original is renamed aside first and the encrypted copy then
                            // takes its name, so the data source in the settings now refers to the
                            // encrypted file. File.Move throws if a target name already exists,
                            // for example when a .preEncryption file is still present.
                            File.Move(dataSource, originalDataSource);
                            File.Move(newDataSource, dataSource);

                            // Create a new client with the encrypted connection to replace the original one
                            client = new SqlCompactDbClient(settings, settings.TenantSchema);
                        }
                        else if (amsEx.NativeError == 25138)
                        {
                            // Convert an SQLCE 3.5 database file to the new SQLCE 4.0 format
                            var connectionStringBuilder = new SqlCeConnectionStringBuilder(client.GetConnectionString(settings));
                            connectionStringBuilder.FileMode = "Exclusive";
                            string convertedConnectionString = connectionStringBuilder.ConnectionString;
                            string dataSource = connectionStringBuilder.DataSource;
                            // The backup for an upgrade is named like "app.preSqlCe4.tic".
                            // File.Copy without the overwrite flag throws when that backup already
                            // exists, so Create stops here until the old backup is removed.
                            string backupDataSource = dataSource.Replace(".tic", ".preSqlCe4.tic");
                            File.Copy(dataSource, backupDataSource);

                            using (var ceEngine = new SqlCeEngine(convertedConnectionString))
                            {
                                if (ceEngine.Verify(VerifyOption.Enhanced))
                                {
                                    try
                                    {
                                        // The upgrade converts the file in place and is verified
                                        // again afterwards. A failed check or a SqlCeException
                                        // copies the backup back over the data source and throws a
                                        // new exception; for the SqlCeException case the original
                                        // is kept as inner exception.
                                        ceEngine.Upgrade();

                                        if (!ceEngine.Verify(VerifyOption.Enhanced))
                                        {
                                            Logger.Write(LogLevel.Severe, Resource.DbClient_CouldNotUpgradeDB);
                                            // The backup is copied over whatever the failed
                                            // upgrade left at dataSource.
                                            File.Copy(backupDataSource, dataSource, true);
                                            throw new Exception(Resource.DbClient_CouldNotUpgradeDB);
                                        }
                                    }
                                    catch (SqlCeException e)
                                    {
                                        Logger.Write(LogLevel.Severe, Resource.DbClient_CouldNotUpgradeDBGeneric + " " + e.Message);
                                        File.Copy(backupDataSource, dataSource, true);
                                        throw new Exception(Resource.DbClient_CouldNotUpgradeDBGeneric, e);
                                    }
                                }
                                else
                                {
                                    // Here the file failed verification before the upgrade, so the
                                    // file is left as it was and only the backup copy made above
                                    // remains on disk beside it.
                                    Logger.Write(LogLevel.Severe, Resource.DbClient_PreVerificationFailed);
                                    throw new Exception(Resource.DbClient_PreVerificationFailed);
                                }
                            }

                            // Create a new client with the upgraded database connection to replace the original one
                            client = new SqlCompactDbClient(settings, settings.TenantSchema);
                        }
                        else if (amsEx.NativeError == 25017)
                        {
                            // Repair path: the file is backed up first so the pre-repair state
                            // survives the repair, then HandleDatabaseMaintenance runs with
                            // RecoverAllPossibleRows. A true result gives a fresh client on the
                            // repaired file; false logs and rethrows the original SqlCeException.
                            var connectionStringBuilder = new SqlCeConnectionStringBuilder(client.GetConnectionString(settings));
                            string dataSource = connectionStringBuilder.DataSource;
                            // The backup name includes the day, so repeated repairs on the same
                            // day reuse one name. The first backup of the day is kept.
                            string backupDataSource = dataSource.Replace(".tic", string.Format(".preRepair.{0}.tic", DateTime.Now.ToString("yyyy-MM-dd")));
                            if (!File.Exists(backupDataSource))
                            {
                                File.Copy(dataSource, backupDataSource);
                            }

                            if (SqlCompactDbClient.HandleDatabaseMaintenance(connectionStringBuilder.ToString(), settings.UserAccountId, RepairOption.RecoverAllPossibleRows))
                            {
                                // Create a new client with the upgraded database connection to replace the original one
                                client = new SqlCompactDbClient(settings, settings.TenantSchema);
                            }
                            else
                            {
                                Logger.Write(LogLevel.Severe, amsEx.Message);
                                throw;
                            }
                        }
                        else
                        {
                            // Every other native error is logged and rethrown unchanged, so Create
                            // fails without returning a client.
                            Logger.Write(LogLevel.Severe, amsEx.Message);
                            throw;
                        }
                    }

                    // Compact clients keep the shared connection open between helper calls. The
                    // mode is set on the final client, including a replacement created in one of
                    // the recovery paths above.
                    client.DatabaseConnectionMode = DatabaseConnectionMode.KeepOpen;
                    break;
                default:
                    throw new ArgumentException(Resource.DbClient_UnknownProviderName, "providerName");
            }

            // Set once the client is final and before BlobStorage exists, so at this point it
            // reaches only the data adapter; each blob storage branch below copies the key to the
            // storage it creates.
            client.BlobEncryptionKey = settings.BlobEncryptionKey;

            if (settings.InstallMissingSystemObjects || settings.PerformVersionCheck)
            {
                // The system-object batches come from an embedded XAML resource loaded into an
                // InstallationGroup; GetSystemObjectsInstallationComponents reads the same
                // resource.
                using (Stream batchesStream = typeof(DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemObjects.xaml"))
                {
                    var installationGroup = XamlServices.Load(batchesStream) as InstallationGroup;
                    var installationManager = InstallationManager.Create(client);

                    // Installing takes precedence: when both flags are set, missing batches are
                    // installed and no version check is run.
                    if (settings.InstallMissingSystemObjects)
                    {
                        // Does not take optional InstallationComponent into account, which is
                        // acceptable since we might be on database creation.
                        installationManager.InstallMissingUpdateBatches(installationGroup.Components);
                    }
                    else if (settings.PerformVersionCheck)
                    {
                        // The filter keeps only batches without a feature guid, so optional
                        // feature batches cannot make the version check fail.
                        InstallationComponentStatus status = installationManager.GetInstallationComponentStatus(installationGroup.Components, (ibi) => { return !ibi.FeatureGuid.HasValue; });
                        // Only the BinariesContainsMoreMandatory flag fails creation. The client
                        // is disposed first so its connection closes, and the status attached to
                        // the exception has ValuesFromBinariesMissing and
                        // ValuesFromDatabaseMissing masked out.
                        if ((status & InstallationComponentStatus.BinariesContainsMoreMandatory) > 0)
                        {
                            client.Dispose();
                            throw new VersionCheckException("Database is missing mandatory installation components")
                            {
                                InstallationComponentStatus = status & ~(InstallationComponentStatus.ValuesFromBinariesMissing | InstallationComponentStatus.ValuesFromDatabaseMissing)
                            };
                        }
                    }
                }
            }

            // A set passed in the settings is used as the same object, with no database read.
            // Otherwise the uuids of all installed batches are loaded, which gives an empty set
            // when the install batch table does not exist yet.
            if (settings.InstalledBatchesCache != null)
            {
                client.installedBatches = settings.InstalledBatchesCache;
            }
            else
            {
                client.installedBatches = new HashSet<Guid>(client.GetInstalledBatches().Select(b => b.ComponentUuid));
            }

            // Default resolves by provider: SQL Server gets Azure storage and SQL Server Compact
            // gets local storage; any explicit type is used unchanged.
            BlobStorageType actualBlobStorageType = settings.BlobStorageType;
            if (settings.BlobStorageType == BlobStorageType.Default)
            {
                actualBlobStorageType = settings.ProviderName == "System.Data.SqlClient" ? BlobStorageType.Azure : BlobStorageType.Local;
            }

            switch (actualBlobStorageType)
            {
                case BlobStorageType.Local:
                    string blobStore = string.Empty;
                    // Local storage for SQL Server lives in a folder under the user's Personal
                    // special folder; for Compact it is a subfolder of the path taken from the
                    // database connection string.
                    if (settings.ProviderName == "System.Data.SqlClient")
                    {
                        blobStore = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "daldaViaBlobStore");
                    }
                    else
                    {
                        blobStore = SqlCompactDbClient.GetDatabasePathFromConnectionString(settings.ConnectionString);
                        blobStore = Path.Combine(blobStore, "daldavia blob store");
                    }

                    // Local storage is keyed by this database's replica id. A failed read throws
                    // with its original error.
                    client.BlobStorage = new LocalBlobStorage(blobStore, client.GetSyncConfig(null, null).ReplicaId);
                    client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                    // The container is opened or created right away, so container problems surface
                    // while Create runs rather than at the first blob save.
                    client.BlobStorage.OpenOrCreateCurrentContainer();
                    break;

                case BlobStorageType.Azure:
                    // The two checks, traced case by case: name plus account key passes; name plus
                    // shared access key passes; all three set throws ArgumentException; a blank
                    // name, or a name with neither key, throws ArgumentOutOfRangeException.
                    if (!string.IsNullOrEmpty(settings.AzureBlobStorageAccountName) && !string.IsNullOrEmpty(settings.AzureBlobStorageKey) && !string.IsNullOrEmpty(settings.AzureSharedAccessKey))
                    {
                        throw new ArgumentException("You have to specify either settings.AzureBlobStorageAccountName in combination with settings.AzureBlobStorageKey or settings.AzureSharedAccessKey alone.");
                    }

                    if (string.IsNullOrWhiteSpace(settings.AzureBlobStorageAccountName) || (string.IsNullOrEmpty(settings.AzureBlobStorageKey) && string.IsNullOrEmpty(settings.AzureSharedAccessKey)))
                    {
                        throw new ArgumentOutOfRangeException("azureBlobStorageAccountName and (azureBlobStorageKey or azureSharedAccessKey) must not be null or empty.");
                    }

                    // An explicit ReplicaId in the settings avoids a database read; otherwise the
                    // replica id is read through the two-argument GetSyncConfig overload, which
                    // lets read failures propagate out of Create.
                    Guid replicaId = settings.ReplicaId ?? client.GetSyncConfig(null, null).ReplicaId;
                    if (!string.IsNullOrEmpty(settings.AzureBlobStorageKey))
                    {
                        // With an account key the container is opened or created when
                        // EnsureBlobContainerExists is set; with a shared access key the else
                        // branch only opens it, so the container has to exist already.
                        client.BlobStorage = CloudBlobStorage.Create(settings.AzureBlobStorageAccountName, settings.AzureBlobStorageKey, BlobStorageAccessType.Default, replicaId);
                        client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                        if (settings.EnsureBlobContainerExists)
                        {
                            client.BlobStorage.OpenOrCreateCurrentContainer();
                        }
                    }
                    else
                    {
                        client.BlobStorage = CloudBlobStorage.Create(settings.AzureBlobStorageAccountName, settings.AzureSharedAccessKey, BlobStorageAccessType.SharedAccessKey, replicaId);
                        client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                        if (settings.EnsureBlobContainerExists)
                        {
                            client.BlobStorage.OpenCurrentContainer();
                        }
                    }

                    break;

                case BlobStorageType.None:
                    // None still assigns a storage object, so on every path that returns,
                    // BlobStorage is non-null.
                    client.BlobStorage = new NoneBlobStorage();
                    break;

                default:
                    throw new NotSupportedException(string.Format("Unknown blob storage type {0}.", actualBlobStorageType));
            }

            // Set user account id
            client.UserAccountId = settings.UserAccountId;

            return client;
        }
        #endregion

        #region Abstract members

        /// <summary>
        /// Returns a command for the SQL text on the given connection. The observable Select calls
        /// FinishCommand in a finally block even when this method threw, and then passes null.
        /// </summary>
        protected abstract DbCommand FindOrCreateCommand(string sqlText, DbConnection connection);

        /// <summary>
        /// Implementations receive null when FindOrCreateCommand threw. After a completed streamed
        /// select the same command is passed twice: once by StreamFromDatabase and once by Select's
        /// finally block.
        /// </summary>
        protected abstract void FinishCommand(DbCommand command);

        /// <summary>
        /// Called only inside DeserializeModel, which holds both the model lock and the connection
        /// lock while the deserializer uses the connection.
        /// </summary>
        internal abstract ModelDeserializer CreateModelDeserializer(DbConnection connection);

        /// <summary>
        /// Gives SelectAsync a connection of its own, which it disposes after the read; that path
        /// takes neither the connection lock nor the current transaction.
        /// </summary>
        protected internal abstract Task<DbConnection> OpenConnectionAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Receives a creator that builds the command from a connection and the current version.
        /// Callers store the returned version as the element's LastUpdateVersion, and as
        /// CreationVersion while that is still 0. Callers pass false for the bool only for
        /// ModelOnly and None sync behaviour.
        /// </summary>
        protected abstract ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool synContent);

        /// <summary>
        /// Called by the cleanup worker with a connection the worker opened and disposes itself,
        /// after the listed blobs were already deleted from BlobStorage.
        /// </summary>
        protected abstract void DeleteBlobGarbage(DbConnection connection, IEnumerable<BlobGarbageRow> blobGarbageCollection);

        #endregion

        #region Query processing

        /// <summary>
        /// Attaches the parameters to the tree and validates the statement against the model,
        /// setting FROM clause flags from the settings. A DataTable value is a table-valued
        /// parameter: exactly one column of type Guid, string, decimal, bool or DateTime, nullable
        /// forms allowed. A Guid column must be named ElementUuid and a column of any other type
        /// Element; a one-column string table named Name throws the Element naming error.
        /// </summary>
        internal static void AddParamsAndValidate(AstStatement astStatement, DataModel.Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, bool supportsTVP)
        {
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    var dt = parameter.Value as DataTable;

                    if (dt != null)
                    {
                        if (!supportsTVP)
                        {
                            throw new ArgumentException("This implementation of DbClient does not support table valued parameters.");
                        }

                        if (dt.Columns.Count != 1)
                        {
                            throw new ArgumentException("A table valued parameter must have exactly one column.");
                        }

                        if (dt.Columns[0].DataType != typeof(Guid) && dt.Columns[0].DataType != typeof(Guid?) &&
                            dt.Columns[0].DataType != typeof(string) && 
                            dt.Columns[0].DataType != typeof(decimal) && dt.Columns[0].DataType != typeof(decimal?) &&
                            dt.Columns[0].DataType != typeof(bool) && dt.Columns[0].DataType != typeof(bool?) &&
                            dt.Columns[0].DataType != typeof (DateTime) && dt.Columns[0].DataType != typeof (DateTime?))
                        {
                            throw new ArgumentException(string.Format("Unsupported table valued parameter column type: {0}.", dt.Columns[0].DataType.Name));
                        }

                        if ((dt.Columns[0].DataType == typeof(Guid) || dt.Columns[0].DataType == typeof(Guid?)) && dt.Columns[0].ColumnName != "ElementUuid")
                        {
                            throw new ArgumentException(string.Format("Invalid table valued parameter guid column name: '{0}' instead of 'ElementUuid'", dt.Columns[0].ColumnName));
                        }

                        if (dt.Columns[0].DataType != typeof(Guid) && dt.Columns[0].DataType != typeof(Guid?) && dt.Columns[0].ColumnName != "Element")
                        {
                            throw new ArgumentException(string.Format("Invalid table valued parameter column name: '{0}' instead of 'Element'", dt.Columns[0].ColumnName));
                        }
                    }

                    // Every parameter, table-valued or not, is added to each AstFrom node found in
                    // the tree, so nested FROM nodes see the same parameters as the root.
                    foreach (var astFrom in astStatement.FindElements<AstFrom>())
                    {
                        astFrom.AddParameter(parameter);
                    }
                }
            }

            // The root entity must exist in the model; an unknown name throws SemanticException
            // after the parameters above were already attached.
            if (model.Entities.Contains(astStatement.FromClause.SourceEntityName))
            {
                // Every-query sets are refreshed on the environment unless the settings skip them
                // or the model is in sync mode; a null environment also skips the refresh.
                if (!(settings.SkipEveryQuerySetEvaluation || model.IsSyncMode))
                {
                    if (settings.Environment != null)
                    {
                        settings.Environment.RefreshEveryQuerySets();
                    }
                }

                // An IncludeAll already set on the FROM clause is kept; the settings can only
                // switch it on.
                if (!astStatement.FromClause.IncludeAll)
                {
                    astStatement.FromClause.IncludeAll = settings.IncludeAll;
                }

                // Sync mode and variable select lists turn automatic relation inclusion off;
                // otherwise the settings decide.
                if (model.IsSyncMode || astStatement.SelectClause.VariableSelectList)
                {
                    astStatement.FromClause.AutoIncludeRelations = false;
                }
                else
                {
                    astStatement.FromClause.AutoIncludeRelations = settings.AutoIncludeRelations;
                }

                var remoteRootEntity = (ModelEntity)model.Entities[(astStatement.FromClause.SourceEntityName)];

                astStatement.ValidateEnvironment(remoteRootEntity, settings.Environment, settings.IgnorePermissions, settings.SkipEveryQuerySetEvaluation, null);
            }
            else
            {
                throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist", astStatement.FromClause.SourceEntityName));
            }
        }

        /// <summary>
        /// Parses the specified query into its syntax tree.
        /// </summary>
        internal static AstStatement ParseQuery(string query)
        {
            var statement = new QueryLanguageStatement(query);
            statement.Parse();
            return statement.StatementSyntaxTree;
        }

        /// <summary>
        /// Executes the specified query and returns the resulting objects.
        /// </summary>
        internal ICollection<EntityObject> Select(string query, DataModel.Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, SelectCache cache)
        {
            // Runs the observable Select on the parsed tree and collects it with
            // ToEnumerable().ToList(), so an error passed to OnError is rethrown here. The debug
            // entry shows at most the first 200 characters of the query: a 350-character query is
            // cut to characters 0 to 199.
            var stopwatch = Stopwatch.StartNew();
            List<EntityObject> result = Select(ParseQuery(query), model, settings, parameters, cache).ToEnumerable().ToList();
            stopwatch.Stop();
            Logger.Write(LogLevel.Debug, string.Format("Execute TCQL query: {0}\r\nDuration: {1} ms", query.Length > 200 ? query.Substring(0, 200) : query, stopwatch.ElapsedMilliseconds));
            return result;
        }

        /// <summary>
        /// Executes multiple queries and completes each request when its result is available.
        /// </summary>
        internal void SelectMultipleAsync(IEnumerable<QueryRequest> queries, DataModel.Model model, CancellationToken cancellationToken)
        {
            // Outside a transaction each query is started through SelectAsync on a connection of
            // its own, and the continuation copies fault, cancellation or result into the
            // request's completion source. Inside a transaction the queries run one after another
            // through the synchronous Select, so they use the shared connection and the open
            // transaction.
            if (TransactionCount == 0)
            {
                foreach (QueryRequest query in queries)
                {
                    var currentQuery = query;
                    Task<EntityObject[]> task = SelectAsync(currentQuery, model, cancellationToken);
                    task.ContinueWith(t =>
                    {
                        // TrySetException, TrySetCanceled and TrySetResult leave an already
                        // completed source unchanged instead of throwing; the continuation runs
                        // synchronously on the thread that completes the task.
                        if (task.IsFaulted)
                        {
                            currentQuery.CompletionSource.TrySetException(task.Exception.InnerExceptions);
                            return;
                        }

                        if (task.IsCanceled)
                        {
                            currentQuery.CompletionSource.TrySetCanceled();
                            return;
                        }

                        currentQuery.CompletionSource.TrySetResult(task.Result);
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }
            else
            {
                foreach (QueryRequest query in queries)
                {
                    // A failing query reports its exception on its own completion source, and the
                    // loop goes on with the next request.
                    try
                    {
                        ICollection<EntityObject> result = Select(query.QueryTCQL, model, query.Settings, query.Parameters, query.Cache);
                        query.CompletionSource.SetResult(result.ToArray());
                    }
                    catch (Exception ex)
                    {
                        query.CompletionSource.SetException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Readies a parsed statement for SQL generation. When the statement requires a model copy,
        /// validation runs against a copy with change tracking off instead of the caller's model.
        /// Validation errors are logged at Info level and rethrown, and transient relations are
        /// removed from the tree in every case, success or failure.
        /// </summary>
        internal void PrepareAstStatement(AstStatement astStatement, IEnumerable<QueryParameter> parameters, DataModel.Model model, SelectSettings settings)
        {
            DataModel.Model effectiveModel = model;
            // Set before validation so the tree knows whether the target can take table-valued
            // parameters.
            astStatement.TargetSupportsTVP = SupportsTableValuedParameters;
            if (astStatement.RequiresModelCopy)
            {
                effectiveModel = new DataModel.Model(model);
                effectiveModel.TrackChanges = false;
            }

            try
            {
                AddParamsAndValidate(astStatement, effectiveModel, settings, parameters, SupportsTableValuedParameters);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Info, ex.Message);
                throw;
            }
            finally
            {
                astStatement.RemoveTransientRelations();
            }
        }

        /// <summary>
        /// Instance form of the static validator that fills in this client's own table-valued
        /// parameter support.
        /// </summary>
        internal void AddParamsAndValidate(AstStatement astStatement, DataModel.Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters)
        {
            AddParamsAndValidate(astStatement, model, settings, parameters, SupportsTableValuedParameters);
        }

        /// <summary>
        /// Same pipeline as the observable Select, but the read uses a connection from
        /// OpenConnectionAsync instead of the shared one, takes no lock and binds no transaction.
        /// Missing cache or settings are replaced by fresh defaults, and the reader is still opened
        /// with the retry strategy.
        /// </summary>
        internal virtual async Task<EntityObject[]> SelectAsync(QueryRequest query, DataModel.Model model, CancellationToken cancellationToken)
        {
            SetThreadCulture();
            bool isSyncMode = model.IsSyncMode;
            SelectCache selectCache = query.Cache ?? SelectCache.CreateInstance();
            SelectSettings settings = query.Settings ?? new SelectSettings();
            PrepareAstStatement(query.AstStatement, query.Parameters, model, settings);
            await RunInMemoryTasks(query.AstStatement);
            // The SQL uses the model culture matching the thread culture, which SetThreadCulture
            // may just have changed; a model without cultures passes null.
            Culture culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
            string sqlStatement = BuildSelectStatement(query.AstStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);
            var stopwatch = Stopwatch.StartNew();
            EntityObject[] result;

            using (DbConnection connection = await OpenConnectionAsync(cancellationToken))
            {
                using (DbCommand cmd = connection.CreateCommand())
                {
                    cmd.Connection = connection;
                    cmd.CommandText = sqlStatement;
                    cmd.CommandType = CommandType.Text;
                    AddSqlParameters(query.AstStatement.Parameters, cmd);
                    GetDataAdapter().SelectCommand = cmd;
                    result = await StreamFromDatabaseAsync(isSyncMode, settings, query.AstStatement, selectCache, cmd);
                }
            }

            stopwatch.Stop();
            Logger.Write(LogLevel.Debug, string.Format("Execute T-SQL query, duration: {0} ms", stopwatch.ElapsedMilliseconds));
            return result;
        }

        /// <summary>
        /// Cold observable: nothing runs until subscription, and all work then happens inside the
        /// subscribe call, from preparation and SQL building to the locked read that pushes each
        /// row to OnNext as it arrives. Failures inside the try block reach the observer through
        /// OnError, followed by no OnCompleted.
        /// </summary>
        internal IObservable<EntityObject> Select(AstStatement astStatement, DataModel.Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, SelectCache cache)
        {
            return Observable.Create<EntityObject>(observer =>
            {
                SetThreadCulture();
                bool isSyncMode = model.IsSyncMode;
                SelectCache selectCache = cache ?? SelectCache.CreateInstance();
                // This reassigns the captured settings parameter, so a second subscription reuses
                // the defaults created by the first one.
                settings = settings ?? new SelectSettings();
                PrepareAstStatement(astStatement, parameters, model, settings);
                // Blocks on the in-memory tasks because the subscribe delegate is synchronous;
                // Wait wraps a failure in an AggregateException.
                RunInMemoryTasks(astStatement).Wait();
                Culture culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
                string sqlStatement = BuildSelectStatement(astStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);

                try
                {
                    var stopwatch = Stopwatch.StartNew();
                    var stopwatchWithoutLock = new Stopwatch();

                    // The outer stopwatch starts before the lock is requested and the inner one
                    // once it is held, so the difference between the two logged durations is the
                    // time spent waiting for the lock.
                    lock (dbConnectionLockObject)
                    {
                        stopwatchWithoutLock.Start();
                        DbConnection connection = GetConnection();
                        DbCommand command = null;

                        try
                        {
                            // The retry strategy reruns the whole sequence as one unit: command
                            // lookup, transaction binding, parameters and the streamed read.
                            RetryStrategy.Execute(() =>
                            {
                                command = FindOrCreateCommand(sqlStatement, connection);
                                // A command on a connection with an open transaction is bound to
                                // it; outside a transaction the command keeps whatever transaction
                                // it already had.
                                if (TransactionCount > 0)
                                {
                                    command.Transaction = currentTransaction;
                                }

                                AddSqlParameters(astStatement.Parameters, command);
                                GetDataAdapter().SelectCommand = command;
                                StreamFromDatabase(isSyncMode, settings, observer, astStatement, selectCache, command);
                            }, () => "Select", () => "Select");
                        }
                        finally
                        {
                            FinishCommand(command);
                            ReleaseConnection();
                        }
                    }

                    stopwatch.Stop();
                    stopwatchWithoutLock.Stop();
                    Logger.Write(LogLevel.Debug, string.Format("Execute T-SQL query, duration: {1} ms, duration without lock {2} ms", sqlStatement, stopwatch.ElapsedMilliseconds, stopwatchWithoutLock.ElapsedMilliseconds));
                    observer.OnCompleted();
                }
                catch (Exception ex)
                {
                    observer.OnError(ex);
                }

                // Nothing remains to cancel: all work has finished by the time the subscription is
                // returned, so the disposer is empty.
                return () => { };
            });
        }

        /// <summary>
        /// Reads the localized text values of the specified object.
        /// </summary>
        internal void ReadLocalizedTextValues(EntityObject entityObject)
        {
            // A model with an empty, non-null culture list returns without touching
            // LocalizedPropertyValues. Otherwise the collection is created, new objects stop there
            // without values, and persisted objects load one row. For each localized text property
            // and culture the column is property name, underscore and culture database name, so
            // Title with EN reads Title_EN; a DBNull column leaves that localization unset.
            if (entityObject == null)
            {
                throw new ArgumentException("Cannot load localized value for null instance");
            }

            var model = entityObject.Entity.Parent as DataModel.Model;
            if (model != null)
            {
                if (model.Cultures != null && !model.Cultures.Any())
                {
                    return;
                }

                entityObject.LocalizedPropertyValues = LocalizedTextPropertyCollection.Create(entityObject);
                if (entityObject.IsNew)
                {
                    return;
                }

                lock (dbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            cmd.Connection = connection;
                            cmd.Transaction = CurrentTransaction;
                            cmd.CommandText = DbDataAdapter.GetReadLocalizedTextValuesCommandText(entityObject, model.Cultures.ToArray());
                            cmd.CommandType = CommandType.Text;

                            using (DbDataReader reader = cmd.ExecuteReaderProxyWithRetry(RetryStrategy))
                            {
                                while (reader.Read())
                                {
                                    foreach (TextProperty property in entityObject.Entity.Properties.OfType<TextProperty>().Where(p => p.IsLocalized))
                                    {
                                        foreach (Culture culture in model.Cultures)
                                        {
                                            string columnName = property.Name + "_" + culture.DatabaseName;
                                            if (!Convert.IsDBNull(reader[columnName]))
                                            {
                                                entityObject.LocalizedPropertyValues[property.Name].Localizations[culture.Name].SetValue(reader[columnName].ToString(), false);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Returning inside the lock skips the InvalidOperationException at the
                        // end, which is therefore reached only when the entity's parent is not a
                        // Model.
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Severe, "ReadLocalizedTextValues: {0}\r\n{1}", ex.Message, ex.StackTrace);
                        throw;
                    }
                    finally
                    {
                        ReleaseConnection();
                    }
                }
            }

            throw new InvalidOperationException("Cannot get localizations for an object that is not attached to a model.");
        }

        /// <summary>
        /// A null row count or -1 means no limit: 100 emits a select limited to 100 rows, while
        /// null and -1 both emit an unlimited one. With DumpFullQueryToLog the entry shows the
        /// literal parameters, all but LastSentAnchor and CurrentVersion, rendered by a separate
        /// debug template, followed by the SQL itself.
        /// </summary>
        internal string BuildSelectStatement(AstStatement ast, long? rowCount, bool withUpdLock, Culture culture)
        {
            var template = new SelectTemplate(DbSchemaAdapter.Dialect, ast.FromClause) { PrimaryCulture = culture };
            template.selectStatement(rowCount.HasValue && rowCount.Value != -1, rowCount, ast, TenantSchema, withUpdLock);
            string sqlText = template.TransformText();

            if (DumpFullQueryToLog)
            {
                List<QueryParameter> literalParameters = ast.Parameters.Where(p => p.Name != "LastSentAnchor" && p.Name != "CurrentVersion").ToList();
                var debugTemplate = new SelectTemplate(DbSchemaAdapter.Dialect, null);
                debugTemplate.PrimaryCulture = culture;
                debugTemplate.DebugWriteLiteralParams(literalParameters, TenantSchema);
                string message = string.Format("{0}\r\n{1}", debugTemplate.TransformText(), sqlText);
                Logger.Write(LogLevel.Debug, message);
            }

            return sqlText;
        }

        /// <summary>
        /// Despite the Task return type the read is synchronous and the finished list is wrapped by
        /// Task.FromResult. The mapping is built only after the first row is read because it needs
        /// the reader's column layout, so an empty result returns an empty array without building
        /// one.
        /// </summary>
        internal Task<EntityObject[]> StreamFromDatabaseAsync(bool isSyncMode, SelectSettings settings, AstStatement resultTree, SelectCache cache, DbCommand cmd)
        {
            var result = new List<EntityObject>();

            using (DbDataReader reader = cmd.ExecuteReaderProxyWithRetry(RetryStrategy))
            {
                if (reader.Read())
                {
                    ResultTableMapping tableMapping = BuildTableMapping(reader, resultTree.FromClause.AliasForQuery, resultTree, resultTree.FromClause.IncludedRelations, resultTree.SelectClause.ResultModelEntity, resultTree.SelectClause.NeedsNewId ? "ObjectUuid" : resultTree.SelectClause.ResultModelEntity.Name + "Uuid", true);
                    var deserialization = new QueryResultDeserialization(BlobStorage, settings.BlobHandling, blobEncryptionKey, settings, cache, isSyncMode, resultTree.SelectClause.ReadVersionInfoOnly);

                    do
                    {
                        bool variableSelectList = resultTree.SelectClause.VariableSelectList;
                        EntityObject entityObject = deserialization.DeserializeRow(tableMapping, reader, resultTree.SelectClause, variableSelectList);
                        // Members evaluated in memory are computed per row from the deserialized
                        // object and stored on it under their names.
                        foreach (KeyValuePair<string, CompiledExpression<object>> member in resultTree.SelectClause.InMemoryEvaluatedMembers)
                        {
                            entityObject.SetMember(member.Key, member.Value.Function(entityObject));
                        }

                        result.Add(entityObject);
                    }
                    while (reader.Read());
                }
            }

            // FinishCommand runs only after a completed read; an exception from the reader skips
            // it.
            FinishCommand(cmd);
            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// Converts each query parameter for the provider: null becomes DBNull, an EntityObject
        /// becomes its ObjectUuid, a ulong version becomes bytes through UnsignedLongToByte, and
        /// anything else passes unchanged. A name already present in the command is skipped, so the
        /// first parameter with a given full name wins.
        /// </summary>
        protected void AddSqlParameters(IEnumerable<QueryParameter> queryParameters, DbCommand cmd)
        {
            foreach (QueryParameter queryParameter in queryParameters)
            {
                DbParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = queryParameter.FullName;
                parameter.Direction = ParameterDirection.Input;

                if (queryParameter.Value == null)
                {
                    parameter.Value = DBNull.Value;
                }
                else
                {
                    var entityObject = queryParameter.Value as EntityObject;
                    // A boxed ulong unboxes to ulong?, while the as-operator gives null for any
                    // other boxed type, so only true ulong values take the version branch.
                    var version = queryParameter.Value as ulong?;
                    if (entityObject != null)
                    {
                        parameter.Value = entityObject.ObjectUuid;
                    }
                    else if (version.HasValue)
                    {
                        parameter.Value = DbAdapter.UnsignedLongToByte(version.Value);
                    }
                    else
                    {
                        parameter.Value = queryParameter.Value;
                    }
                }

                // Checked after Value is assigned, so for providers that infer the type from the
                // value a string gets a fixed size of 4000.
                if (parameter.DbType == DbType.String)
                {
                    parameter.Size = 4000;
                }

                var sqlParameter = parameter as SqlParameter;
                // Only a SqlParameter can carry a table: it becomes Structured, with a type name
                // derived from the tenant schema and the table by TableValuedParameterHelper.
                if (parameter.Value is DataTable && sqlParameter != null)
                {
                    var table = parameter.Value as DataTable;
                    sqlParameter.SqlDbType = SqlDbType.Structured;
                    sqlParameter.TypeName = TableValuedParameterHelper.GetTypeName(TenantSchema, table);
                }

                if (!cmd.Parameters.Contains(parameter.ParameterName))
                {
                    cmd.Parameters.Add(parameter);
                }
            }
        }

        /// <summary>
        /// Builds the column-index map for one entity level from reader column names of the form
        /// alias_member: alias X and property Name look up X_Name, and properties without a column
        /// are left out. The object uuid index comes from X_ObjectUuid when the entity declares
        /// ObjectUuid, otherwise from alias plus columnName, such as X_CustomerUuid. Version and
        /// sync-source columns are mapped only for fixed select lists.
        /// </summary>
        private static ResultTableMapping BuildTableMapping(DbDataReader reader, string alias, AstStatement statement, IEnumerable<JoinDescription> relations, ModelEntityBase modelEntity, string columnName, bool isTopLevel)
        {
            var tableMapping = new ResultTableMapping();
            tableMapping.ModelEntity = modelEntity;
            var columnMappings = new List<ResultColumnMapping>(modelEntity.PersistedProperties.Count());
            ModelProperty objectUuidProperty = null;

            if (modelEntity.Properties.TryGetValue("ObjectUuid", out objectUuidProperty))
            {
                string objectUuidColumnName = alias + "_" + objectUuidProperty.Name;
                int objectUuidColumnIndex = DbDataReaderExtension.IndexOf(reader, objectUuidColumnName);
                // When the ObjectUuid column is absent the index keeps the default of
                // ResultTableMapping.
                if (objectUuidColumnIndex > -1)
                {
                    tableMapping.ObjectUuidColumnIndex = objectUuidColumnIndex;
                }
            }
            else
            {
                tableMapping.ObjectUuidColumnIndex = DbDataReaderExtension.IndexOf(reader, string.Format(CultureInfo.InvariantCulture, "{0}_{1}", alias, columnName));
            }

            if (!statement.SelectClause.VariableSelectList)
            {
                tableMapping.CreationVersionColumnIndex = DbDataReaderExtension.IndexOf(reader, string.Format(CultureInfo.InvariantCulture, "{0}_CreationVersion", alias));
                tableMapping.LastUpdateVersionColumnIndex = DbDataReaderExtension.IndexOf(reader, string.Format(CultureInfo.InvariantCulture, "{0}_LastUpdateVersion", alias));
                tableMapping.CurrentSyncSourceColumnIndex = DbDataReaderExtension.IndexOf(reader, string.Format(CultureInfo.InvariantCulture, "{0}_CurrentSyncSource", alias));
            }

            foreach (PersistedProperty property in modelEntity.PersistedProperties)
            {
                string propertyColumnName = alias + "_" + property.Name;
                int columnIndex = DbDataReaderExtension.IndexOf(reader, propertyColumnName);
                if (columnIndex > -1)
                {
                    var columnMapping = new ResultColumnMapping();
                    columnMapping.DbColumnIndex = columnIndex;
                    columnMapping.ContentMapIndex = modelEntity.ContentMap.TryGetIndex(property.Name);
                    columnMapping.ModelProperty = property;
                    columnMappings.Add(columnMapping);
                }
            }

            var relationList = new List<ResultRelationMapping>(relations.Count());
            // Shared tail for both relation kinds: an included relation first gets a nested
            // mapping built recursively with isTopLevel false; a relation is then kept only when
            // its first nested mapping found an object uuid column, an index above -1.
            Action<RelationBase, JoinDescription, ResultRelationMapping> addRelationMapping = (relationBase, includedRelation, relationMapping) =>
            {
                if (includedRelation != null)
                {
                    relationMapping.Relations = new[] { BuildTableMapping(reader, includedRelation.AliasOfTarget, statement, includedRelation.RelationSubReferences, includedRelation.ReferencedRelation.Target, includedRelation.ReferencedRelation.Target.Name + "Uuid", false) };
                }

                if (relationMapping.Relations.First().ObjectUuidColumnIndex > -1)
                {
                    relationList.Add(relationMapping);
                }
            };

            foreach (RelationBase relation in modelEntity.AllRelations)
            {
                JoinDescription joinDescription = relations.FirstOrDefault(r => r.ReferencedRelation.Name == relation.Name);
                // Only at the top level of a variable select list can a relation come from a
                // select-list declarator instead of the FROM joins; its join description is then
                // taken from the member access value.
                if (joinDescription == null && statement.SelectClause.VariableSelectList && isTopLevel)
                {
                    AstMemberDeclarator declarator = statement.SelectClause.SelectListRelations.FirstOrDefault(r => r.Identifier == relation.Name);
                    if (declarator != null && declarator.Value != null)
                    {
                        joinDescription = (declarator.Value as AstMemberAccess).RelationReference;
                    }
                }

                ResultRelationMapping relationMapping = null;
                if (joinDescription != null)
                {
                    relationMapping = new ResultRelationMapping();
                    relationMapping.Relation = relation;
                    relationMapping.RelationName = relation.Name;
                    relationMapping.IsIncludedRelation = true;
                    relationMapping.RelationIndex = modelEntity.ContentMap.TryGetIndex(relation.Name);
                    addRelationMapping(relation, joinDescription, relationMapping);
                }
                else if (!statement.SelectClause.VariableSelectList && relation is Relation)
                {
                    relationMapping = new ResultRelationMapping();
                    relationMapping.Relation = relation;
                    relationMapping.RelationName = relation.Name;
                    relationMapping.IsIncludedRelation = false;
                    relationMapping.RelationIndex = modelEntity.ContentMap.TryGetIndex(relation.Name);
                    relationMapping.Relations = ((Relation)relation).StorageColumns.Select(sc =>
                    {
                        string storageColumnName = string.Format("{0}_{1}", alias, sc.Name);
                        return new ResultTableMapping { ObjectUuidColumnIndex = DbDataReaderExtension.IndexOf(reader, storageColumnName), ModelEntity = sc.RelationTarget };
                    }).ToArray();
                    addRelationMapping(relation, null, relationMapping);
                }
            }

            tableMapping.Properties = columnMappings.ToArray();
            tableMapping.Relations = relationList.ToArray();
            return tableMapping;
        }

        /// <summary>
        /// Observer form of StreamFromDatabaseAsync: rows are pushed to OnNext one by one as they
        /// are read, while the reader stays open on the shared connection under the caller's lock.
        /// </summary>
        private void StreamFromDatabase(bool isSyncMode, SelectSettings settings, IObserver<EntityObject> observer, AstStatement resultTree, SelectCache cache, DbCommand cmd)
        {
            using (DbDataReader reader = cmd.ExecuteReaderProxyWithRetry(RetryStrategy))
            {
                if (reader.Read())
                {
                    ResultTableMapping tableMapping = BuildTableMapping(reader, resultTree.FromClause.AliasForQuery, resultTree, resultTree.FromClause.IncludedRelations, resultTree.SelectClause.ResultModelEntity, resultTree.SelectClause.NeedsNewId ? "ObjectUuid" : resultTree.SelectClause.ResultModelEntity.Name + "Uuid", true);
                    var deserialization = new QueryResultDeserialization(BlobStorage, settings.BlobHandling, blobEncryptionKey, settings, cache, isSyncMode, resultTree.SelectClause.ReadVersionInfoOnly);

                    do
                    {
                        bool variableSelectList = resultTree.SelectClause.VariableSelectList;
                        EntityObject entityObject = deserialization.DeserializeRow(tableMapping, reader, resultTree.SelectClause, variableSelectList);
                        foreach (KeyValuePair<string, CompiledExpression<object>> member in resultTree.SelectClause.InMemoryEvaluatedMembers)
                        {
                            entityObject.SetMember(member.Key, member.Value.Function(entityObject));
                        }

                        observer.OnNext(entityObject);
                    }
                    while (reader.Read());
                }
            }

            FinishCommand(cmd);
        }

        #endregion

        #region from- and ToXxx methods

        /// <summary>
        /// Gets the database's current version
        /// </summary>
        /// <returns>The new version</returns>
        internal ulong GetCurrentVersion()
        {
            // Runs the read in its own transaction level: with none open it begins and commits a
            // real transaction, inside an outer one it only nests, so the read joins that
            // transaction. Any failure rolls the level back and rethrows. The value is the stored
            // version plus one and is not written back.
            ulong currentVersion = 0;

            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    BeginTransactionInternal();
                    try
                    {
                        currentVersion = GetCurrentVersion(connection, CurrentTransaction);
                        TryCommitTransactionInternal();
                    }
                    catch
                    {
                        TryRollbackTransactionInternal();
                        throw;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return currentVersion;
        }

        /// <summary>
        /// Reads the stored version bytes, reverses them for BitConverter and returns the next
        /// version. On a little-endian machine stored bytes 00 00 00 00 00 00 01 2C reverse to 300,
        /// so the method returns 301. It takes no lock and runs on the connection and transaction
        /// passed in.
        /// </summary>
        internal ulong GetCurrentVersion(DbConnection connection, DbTransaction transaction)
        {
            ulong currentVersion = 0;

            using (DbCommand cmd = connection.CreateCommand())
            {
                var template = new DataTemplates(DbDataAdapter.Dialect);
                template.GetCurrentVersion(TenantSchema);

                cmd.Transaction = transaction;
                cmd.CommandText = template.TransformText();
                byte[] lastVersion = (byte[])cmd.ExecuteScalarWithRetry(RetryStrategy);
                byte[] effectiveLastVersion = lastVersion.Reverse().ToArray(); // swap small and big endian
                currentVersion = BitConverter.ToUInt64(effectiveLastVersion, 0);
                currentVersion++;
            }

            return currentVersion;
        }

        /// <summary>
        /// Writes lastVersion with the same byte reversal GetCurrentVersion undoes, so 300 is
        /// stored as 00 00 00 00 00 00 01 2C on a little-endian machine. It takes no lock and opens
        /// no transaction of its own.
        /// </summary>
        internal void SetCurrentVersion(ulong lastVersion, DbConnection connection, DbTransaction transaction)
        {
            using (DbCommand cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                var template = new DataTemplates(dbDataAdapter.Dialect);
                template.SetCurrentVersion(TenantSchema);

                cmd.CommandText = template.TransformText();
                DbParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = "@currentTime";
                parameter.Value = BitConverter.GetBytes(lastVersion).Reverse().ToArray();
                parameter.DbType = DbType.Binary;
                cmd.Parameters.Add(parameter);

                cmd.ExecuteNonQueryWithRetry(RetryStrategy);
            }
        }

        /// <summary>
        /// Binds the database to one server replica: a stored id that differs from guid is logged
        /// and rejected with ArgumentException, a missing id is stored, and an equal id changes
        /// nothing. The read and the write share one transaction level, rolled back on failure, and
        /// the two-argument GetSyncConfig lets read errors propagate.
        /// </summary>
        internal void VerifyOrSetServerReplicaId(Guid guid)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    BeginTransactionInternal();
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            cmd.Transaction = CurrentTransaction;

                            TenantDatabaseVersion version = GetSyncConfig(connection, CurrentTransaction);
                            if (version.ServerReplicaId != null && version.ServerReplicaId != guid)
                            {
                                string message = string.Format(CultureInfo.InvariantCulture, "Tried to sync with server ({0}), but the guid {1} was not valid.", ConnectionName, guid.ToString());
                                Logger.Write(LogLevel.Severe, message);
                                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The guid {0} that was supplied is not valid", guid.ToString()));
                            }

                            if (version.ServerReplicaId == null)
                            {
                                var template = new DataTemplates(DbDataAdapter.Dialect);
                                template.SetServerReplicaId(TenantSchema);

                                cmd.CommandText = template.TransformText();
                                DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                                parameter.ParameterName = "@serverReplicaId";
                                parameter.Value = guid;
                                cmd.Parameters.Add(parameter);

                                cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                            }
                        }

                        // The public TryCommitTransaction takes the connection lock again, which
                        // is allowed because the same thread already holds it.
                        TryCommitTransaction();
                    }
                    catch
                    {
                        TryRollbackTransaction();
                        throw;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Gets the latest anchor sent to / received from the client specified by the unique entity uuid.
        /// </summary>
        internal ulong GetLastSentAnchor(Guid entityUuid)
        {
            // GetAnchor answers 0 when no anchor is stored for the entity.
            return GetAnchor(entityUuid, AnchorType.LastSentAnchor);
        }

        internal ulong GetLastReceivedAnchor(Guid entityUuid)
        {
            return GetAnchor(entityUuid, AnchorType.LastReceivedAnchor);
        }

        /// <summary>
        /// Updates the latest anchor sent to / received from the client specified by the unique entity uuid.
        /// </summary>
        internal void SetLastSentAnchor(ulong sentAnchor, Guid entityUuid)
        {
            SetAnchor(sentAnchor, entityUuid, AnchorType.LastSentAnchor);
        }

        internal void SetLastReceivedAnchor(ulong receivedAnchor, Guid entityUuid)
        {
            SetAnchor(receivedAnchor, entityUuid, AnchorType.LastReceivedAnchor);
        }

        /// <summary>
        /// Gets the date of the last upload over all clients
        /// </summary>
        /// <returns>The date of the last sync</returns>
        /// <remarks>If no client ever synced - null is returned</remarks>
        internal DateTime? GetLastSuccessfulSyncDateOverAllClients()
        {
            // Returns null when the scalar is DBNull; any other value goes through
            // Convert.ToDateTime.
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.GetLatestSuccessfulSyncDateOverAllClients(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;
                        object result = cmd.ExecuteScalarWithRetry(RetryStrategy);
                        return result == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(result);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Refuses a device that already has an active registration; the lookup uses the device id
        /// only. A new row is written with initial sync and last successful sync set to the current
        /// UTC time, the given attempt start, detached set to false and the assembly version.
        /// </summary>
        internal void RegisterClient(Guid clientReplicaId, Guid deviceId, DateTime syncAttemptStarted)
        {
            lock (dbConnectionLockObject)
            {
                try
                {
                    // Make sure the client doesnt already exist
                    if (GetActiveSyncClient(deviceId) != null)
                    {
                        string message = string.Format("A client with the replica id {0} and the device id {1} is already attatched.\nIf you want to use the replica-/deviceid combination, perform a detach first.",
                                                    clientReplicaId, deviceId);
                        Logger.Write(LogLevel.Info, message);
                        throw new InvalidOperationException(message);
                    }

                    DbConnection connection = GetConnection();
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.AttachClient(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@clientReplicaId";
                        parameter.Value = clientReplicaId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@initialSync";
                        parameter.Value = DateTime.UtcNow;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@syncAttempt";
                        parameter.Value = syncAttemptStarted;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@lastSuccessfulSync";
                        parameter.Value = DateTime.UtcNow;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(bool));
                        parameter.ParameterName = "@detached";
                        parameter.Value = false;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(string));
                        parameter.ParameterName = "@clientVersion";
                        // GetExecutingAssembly here is the assembly that contains DbClient, so the
                        // recorded client version is this library's version, not the calling
                        // application's.
                        parameter.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        internal void UpdateLastSyncAttempt(Guid clientReplicaId, Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.UpdateSyncClientLastSyncAttempt(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@clientReplicaId";
                        parameter.Value = clientReplicaId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(string));
                        parameter.ParameterName = "@clientVersion";
                        parameter.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@lastSuccessfulSync";
                        parameter.Value = DateTime.UtcNow;
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        internal void UpdateLastSuccessfulUpload(Guid clientReplicaId, Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.UpdateSyncClientLastSuccessfulUpload(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@clientReplicaId";
                        parameter.Value = clientReplicaId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@lastSuccessfulSync";
                        parameter.Value = DateTime.UtcNow;
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        internal void UpdateClient(Guid clientReplicaId, Guid deviceId, DateTime syncAttemptStarted, bool successful)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);

                        if (successful)
                        {
                            template.UpdateSyncClientSuccessful(TenantSchema);
                        }
                        else
                        {
                            template.UpdateSyncClientUnSuccessful(TenantSchema);
                        }

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@clientReplicaId";
                        parameter.Value = clientReplicaId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@lastSuccessfulSync";
                        parameter.Value = DateTime.UtcNow;
                        parameter.DbType = DbType.DateTime;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@syncAttempt";
                        parameter.Value = syncAttemptStarted;
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(string));
                        parameter.ParameterName = "@clientVersion";
                        parameter.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        internal DateTime? GetUtcFromDatabase()
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new SqlGetUtcDateTemplate(DbDataAdapter.Dialect);
                        template.GetUtcDate();

                        cmd.CommandText = template.TransformText();

                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        parameter.ParameterName = "@date";
                        parameter.Value = DateTime.UtcNow;
                        parameter.DbType = DbType.DateTime;
                        cmd.Parameters.Add(parameter);

                        object retVal = cmd.ExecuteScalarWithRetry(RetryStrategy);
                        return retVal != null ? Convert.ToDateTime(retVal) : (DateTime?)null;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        // Client was detached, so its entry stays but is marked as being detached
        internal void DeprecateDevice(Guid deviceId)
        {
            // Only the device id is sent, so the DetachClient template decides which registrations
            // of that device are marked.
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.DetachClient(TenantSchema);

                        string cmdText = template.TransformText();
                        cmd.CommandText = cmdText;
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Looks up by device only: Guid.Empty is passed as replica id, but active lookups do not
        /// send it as a parameter.
        /// </summary>
        internal SyncClient GetActiveSyncClient(Guid deviceId)
        {
            return GetSyncClient(Guid.Empty, deviceId, false);
        }

        internal SyncClient GetDeprecatedSyncClient(Guid clientReplicaId, Guid deviceId)
        {
            return GetSyncClient(clientReplicaId, deviceId, true);
        }

        /// <summary>
        /// Compares the stored last successful sync with the current time returned by the same
        /// query row: a last sync 10 days earlier with a maximum of 7 gives 10 &gt; 7 and false,
        /// while exactly 7 days gives true. When the query returns no row, a warning is logged and
        /// the answer is true.
        /// </summary>
        internal bool IsWithinMaxSyncPeriod(Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.GetSyncPeriodInfo(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                // Columns by position: last successful sync, the query's current
                                // time, and the maximum period as a decimal number of days.
                                DateTime lastSuccessfulSync = reader.GetDateTime(0);
                                DateTime now = reader.GetDateTime(1);
                                decimal maxPeriod = reader.GetDecimal(2);

                                if ((now - lastSuccessfulSync).TotalDays > Convert.ToDouble(maxPeriod))
                                {
                                    Logger.Write(LogLevel.Warning, "DbClient.IsWithinMaxSyncPeriod: {0} vs {1} ({2} days)", lastSuccessfulSync, now, maxPeriod);
                                    return false;
                                }

                                return true;
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            Logger.Write(LogLevel.Warning, "DbClient.IsWithinMaxSyncPeriod: Could not query sync config/client information.");
            return true;
        }

        /// <summary>
        /// Gets the version information of the specified object.
        /// </summary>
        internal EntityObjectVersionInfo GetVersionInfo(ModelEntityBase modelEntity, Guid objectUuid)
        {
            // Locks through the protected DbConnectionLockObject property, which is the same
            // object as dbConnectionLockObject. Returns null when no row exists; both versions are
            // stored as bytes and converted with ByteArrayToUnsignedLong.
            lock (DbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = DbDataAdapter.GetGetVersionInfoText(modelEntity);
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = cmd.CreateParameter();
                        parameter.ParameterName = "@ObjectUuid";
                        parameter.DbType = DbType.Guid;
                        parameter.Value = objectUuid;
                        cmd.Parameters.Add(parameter);

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                ulong creationVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["CreationVersion"]);
                                ulong lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);
                                return new EntityObjectVersionInfo(objectUuid, creationVersion, lastUpdateVersion);
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the version information of the specified deleted object.
        /// </summary>
        internal EntityObjectVersionInfo GetVersionInfoOfDead(ModelEntityBase modelEntity, Guid objectUuid)
        {
            // Same as GetVersionInfo but with the deleted-object query, which is filtered by the
            // entity's model element guid as well as the object uuid.
            lock (DbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = DbDataAdapter.GetGetVersionInfoOfDeadText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = cmd.CreateParameter();
                        parameter.ParameterName = "@ObjectUuid";
                        parameter.DbType = DbType.Guid;
                        parameter.Value = objectUuid;
                        cmd.Parameters.Add(parameter);

                        parameter = cmd.CreateParameter();
                        parameter.ParameterName = "@ModelElementUuid";
                        parameter.DbType = DbType.Guid;
                        parameter.Value = modelEntity.ElementGuid;
                        cmd.Parameters.Add(parameter);

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                ulong creationVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["CreationVersion"]);
                                ulong lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);
                                return new EntityObjectVersionInfo(objectUuid, creationVersion, lastUpdateVersion);
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the sync configuration of the tenant database.
        /// </summary>
        internal TenantDatabaseVersion GetSyncConfig(DbConnection outerConnection = null)
        {
            // Takes the connection lock only when it uses the shared connection; with an outer
            // connection the caller owns it, so it is neither locked nor released here. The outer
            // catch also swallows failures to open the shared connection, so a null result means
            // either no row or an error.
            TenantDatabaseVersion version = null;

            if (outerConnection == null)
            {
                // Monitor is used instead of a lock statement because locking depends on whether
                // an outer connection was passed.
                Monitor.Enter(dbConnectionLockObject);
            }

            try
            {
                bool useOuterConnection = outerConnection != null;
                DbConnection connection = useOuterConnection ? outerConnection : GetConnection();
                try
                {
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            var template = new DataTemplates(DbDataAdapter.Dialect);
                            template.TenantDatabaseVersion(TenantSchema);

                            cmd.CommandText = template.TransformText();
                            // With an outer connection no transaction is bound to the command;
                            // with the shared one the current transaction, which may be null.
                            cmd.Transaction = useOuterConnection ? null : CurrentTransaction;

                            using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                            {
                                if (reader.Read())
                                {
                                    version = MapTenantDatabaseVersion(reader);
                                }

                                reader.Close();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged and swallowed, so callers get null. Create uses
                        // the overload that does not swallow failures.
                        Logger.Write(LogLevel.Severe, "GetSyncConfig: {0}\r\n{1}", ex.Message, ex.StackTrace);
                    }
                }
                finally
                {
                    if (outerConnection == null)
                    {
                        ReleaseConnection();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Severe, "GetSyncConfig: {0}\r\n{1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                if (outerConnection == null)
                {
                    Monitor.Exit(dbConnectionLockObject);
                }
            }

            return version;
        }

        /// <summary>
        /// Reads by position: 0 is the current version, read as 8 bytes and left at 0 when DBNull;
        /// 1 is the replica id, cast directly, so DBNull throws InvalidCastException; 2 is the
        /// server replica id and 3 the maximum period without sync, both null when DBNull.
        /// </summary>
        private static TenantDatabaseVersion MapTenantDatabaseVersion(DbDataReader reader)
        {
            var version = new TenantDatabaseVersion();
            var currentVersionBytes = new byte[8];

            if (!Convert.IsDBNull(reader[0]))
            {
                reader.GetBytes(0, 0, currentVersionBytes, 0, 8);
                version.CurrentVersion = DbAdapter.ByteArrayToUnsignedLong(currentVersionBytes);
            }

            version.ReplicaId = (Guid)reader[1];

            if (!Convert.IsDBNull(reader[2]))
            {
                version.ServerReplicaId = (Guid)reader[2];
            }
            else
            {
                version.ServerReplicaId = null;
            }

            if (!Convert.IsDBNull(reader[3]))
            {
                version.MaxPeriodWithoutSync = Convert.ToInt32(reader[3]);
            }
            else
            {
                version.MaxPeriodWithoutSync = null;
            }

            return version;
        }

        private SyncClient GetSyncClient(Guid clientReplicaId, Guid deviceId, bool deprecated)
        {
            SyncClient syncClient = null;

            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        if (deprecated)
                        {
                            template.GetDeprecatedSyncClient(TenantSchema);
                        }
                        else
                        {
                            template.GetActiveSyncClient(TenantSchema);
                        }

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@device";
                        parameter.Value = deviceId;
                        cmd.Parameters.Add(parameter);

                        if (deprecated)
                        {
                            parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                            parameter.ParameterName = "@clientReplicaId";
                            parameter.Value = clientReplicaId;
                            cmd.Parameters.Add(parameter);
                        }

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(bool));
                        parameter.ParameterName = "@deprecated";
                        parameter.Value = deprecated;
                        cmd.Parameters.Add(parameter);

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                syncClient = new SyncClient();

                                if (!Convert.IsDBNull(reader["SYS_ClientReplicaId"]))
                                {
                                    syncClient.ClientReplicaId = new Guid(reader["SYS_ClientReplicaId"].ToString());
                                }

                                if (!Convert.IsDBNull(reader["SYS_Device"]))
                                {
                                    syncClient.DeviceId = new Guid(reader["SYS_Device"].ToString());
                                }

                                if (!Convert.IsDBNull(reader["SYS_InitialSync"]))
                                {
                                    syncClient.InitialSync = Convert.ToDateTime(reader["SYS_InitialSync"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_LastSuccessfulSync"]))
                                {
                                    syncClient.LastSuccessfulSync = Convert.ToDateTime(reader["SYS_LastSuccessfulSync"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_IsDeprecated"]))
                                {
                                    syncClient.IsDeprecated = Convert.ToBoolean(reader["SYS_IsDeprecated"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_ClientVersion"]))
                                {
                                    syncClient.ClientVersion = Convert.ToString(reader["SYS_ClientVersion"]);
                                }
                            }
                        }

                        return syncClient;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// A null or DBNull scalar means no stored anchor and gives 0. Stored bytes are reversed
        /// before BitConverter, as in GetCurrentVersion, so stored 00 00 00 00 00 00 00 05 reads as
        /// 5 on a little-endian machine.
        /// </summary>
        private ulong GetAnchor(Guid entityUuid, AnchorType anchorType)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        switch (anchorType)
                        {
                            case AnchorType.LastSentAnchor:
                                template.GetLastSentAnchor(TenantSchema);
                                break;
                            case AnchorType.LastReceivedAnchor:
                                template.GetLastReceivedAnchor(TenantSchema);
                                break;
                        }

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@entityUuid";
                        parameter.Value = entityUuid;
                        cmd.Parameters.Add(parameter);

                        object anchor = cmd.ExecuteScalarWithRetry(RetryStrategy);
                        if (Convert.IsDBNull(anchor) || anchor == null)
                        {
                            return 0;
                        }

                        return BitConverter.ToUInt64(((byte[])anchor).Reverse().ToArray(), 0);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Writes the anchor bytes produced by UnsignedLongToByte for the entity uuid, on the
        /// shared connection and inside any open transaction.
        /// </summary>
        private void SetAnchor(ulong anchor, Guid entityUuid, AnchorType anchorType)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        switch (anchorType)
                        {
                            case AnchorType.LastSentAnchor:
                                template.SetLastSentAnchor(TenantSchema);
                                break;
                            case AnchorType.LastReceivedAnchor:
                                template.SetLastReceivedAnchor(TenantSchema);
                                break;
                        }

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(byte[]));
                        parameter.ParameterName = "@anchor";
                        parameter.Value = DbAdapter.UnsignedLongToByte(anchor);
                        cmd.Parameters.Add(parameter);

                        parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        parameter.ParameterName = "@entityUuid";
                        parameter.Value = entityUuid;
                        cmd.Parameters.Add(parameter);

                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Like the public overload but without catch blocks, so every failure reaches the caller,
        /// and the command uses the transaction passed in rather than CurrentTransaction.
        /// Two-argument calls, such as those in Create and VerifyOrSetServerReplicaId, bind here.
        /// </summary>
        private TenantDatabaseVersion GetSyncConfig(DbConnection outerConnection, DbTransaction outerTransaction)
        {
            TenantDatabaseVersion version = null;

            if (outerConnection == null)
            {
                Monitor.Enter(dbConnectionLockObject);
            }

            try
            {
                DbConnection connection = outerConnection == null ? GetConnection() : outerConnection;
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.TenantDatabaseVersion(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = outerTransaction;

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                version = MapTenantDatabaseVersion(reader);
                            }

                            reader.Close();
                        }
                    }
                }
                finally
                {
                    if (outerConnection == null)
                    {
                        ReleaseConnection();
                    }
                }
            }
            finally
            {
                if (outerConnection == null)
                {
                    Monitor.Exit(dbConnectionLockObject);
                }
            }

            return version;
        }

        #endregion

        #region DBSyntax associated method

        /// <summary>
        /// Drops the cyclic relation foreign key constraints for the passed model entity.
        /// </summary>
        /// <param name="modelEntity">The model entity to drop the constraints.</param>
        internal void DropCyclicRelationForeignKeyConstraints(ModelEntity modelEntity)
        {
            // Runs only for entities with cyclic relations and full persist behavior. Providers
            // with NOCHECK support disable the cyclic constraints and others drop them. Errors are
            // checked on the exception, or on its inner exception instead when one exists: SQL
            // Server 3728 or 4917 and Compact 25060 are logged as warnings and ignored, everything
            // else is logged and rethrown.
            if (modelEntity.CyclicRelations.Length > 0 && modelEntity.IsFullPersistBehavior)
            {
                lock (dbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            var template = new SchemaTemplates(DbSchemaAdapter.Dialect);

                            if (SupportsNoCheckConstraint)
                            {
                                template.DisableCyclicConstraints(modelEntity, TenantSchema);
                            }
                            else
                            {
                                template.DropConstraints(modelEntity, TenantSchema);
                            }

                            cmd.CommandText = template.TransformText();
                            cmd.Transaction = CurrentTransaction;

                            // The template output may hold several separator-delimited batches;
                            // they run one by one on this command inside the current transaction.
                            SplitAndExecuteCommandsInTransaction(cmd);
                        }

                    }
                    catch (Exception sqlException)
                    {

                        var sqlServerException = sqlException as SqlException;
                        var sqlCompactException = sqlException as SqlCeException;

                        if (sqlException.InnerException != null)
                        {
                            sqlServerException = sqlException.InnerException as SqlException;
                            sqlCompactException = sqlException.InnerException as SqlCeException;
                        }

                        if ((sqlServerException != null && sqlServerException.Number == 3728) ||
                                (sqlServerException != null && sqlServerException.Number == 4917) ||
                                (sqlCompactException != null && sqlCompactException.NativeError == 25060))
                        {
                            // Constraint or key does not exist. This happens if e.g. saving businessentities where the BE was initially deleted by a global filter property.
                            Logger.Write(LogLevel.Warning, sqlException, "DropCyclicRelationForeignKeyConstraints");
                        }
                        else
                        {
                            Logger.Write(LogLevel.Severe, sqlException, "DropCyclicRelationForeignKeyConstraints");
                            throw;
                        }
                    }
                    finally
                    {
                        ReleaseConnection();
                    }
                }
            }
        }

        internal void CreateCyclicRelationForeignKeyConstraints(ModelEntity modelEntity)
        {
            // Chooses the relations to create: with NOCHECK support only the cyclic ones;
            // otherwise the cyclic ones plus any relation whose constraint name is missing from
            // the cached list. For entity Order and relation Customer the name checked is
            // FK_Order_Customer. On the NOCHECK path the list only gates the call, and the
            // template enables the entity's cyclic constraints.
            Relation[] relations = modelEntity.Relations.Where(r => SupportsNoCheckConstraint ? r.IsCyclicRelation : r.IsCyclicRelation || !ForeignKeyConstraintNames.Contains("FK_" + modelEntity.Name + "_" + r.Name)).ToArray();

            if (relations.Length > 0 && modelEntity.IsFullPersistBehavior)
            {
                lock (dbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();

                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            var template = new SchemaTemplates(DbSchemaAdapter.Dialect);

                            if (SupportsNoCheckConstraint)
                            {
                                template.EnableCyclicConstraints(modelEntity, TenantSchema);
                            }
                            else
                            {
                                template.CreateConstraints(modelEntity, relations, TenantSchema);
                            }

                            cmd.CommandText = template.TransformText();
                            cmd.Transaction = CurrentTransaction;

                            SplitAndExecuteCommandsInTransaction(cmd);
                        }
                    }
                    catch (SqlException sqlEx)
                    {
                        // Constraint or key already exists in sync mode
                        if (sqlEx.Number == 2714 ||
                            sqlEx.Number == 4917)
                        {
                            Logger.Write(LogLevel.Warning, sqlEx, "CreateCyclicRelationForeignKeyConstraints");
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (SqlCeException sqlCEEx)
                    {
                        // Compact errors are recognised by their lower-cased message text, and
                        // only "constraint already exists" is ignored; SQL Server errors other
                        // than 2714 and 4917 are rethrown as well.
                        if (!sqlCEEx.Message.ToLower().Contains("constraint already exists"))
                        {
                            throw;
                        }
                    }
                    finally
                    {
                        ReleaseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Refetches when nothing is cached yet or the last fetch is more than five minutes old: a
        /// fetch at minute 0 serves reads until minute 5, and the next read after that queries
        /// again. The fetch itself locks the connection, but these cache fields are read and
        /// written without a lock.
        /// </summary>
        private IEnumerable<string> ForeignKeyConstraintNames
        {
            get
            {
                // Throttle the fetch to every 5 minutes if we already have the constraint names
                if (null == foreignKeyConstraintNames || (DateTime.UtcNow.AddMinutes(-5) > lastForeignKeyConstraintNamesFetchDate))
                {
                    foreignKeyConstraintNames = GetForeignKeyConstraints();
                    lastForeignKeyConstraintNamesFetchDate = DateTime.UtcNow;
                }

                return foreignKeyConstraintNames;
            }
        }

        /// <summary>
        /// Collects every constraint name the template returns for the tenant schema, skipping
        /// DBNull names.
        /// </summary>
        private IEnumerable<string> GetForeignKeyConstraints()
        {
            var constraintNames = new List<string>();

            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new SqlGetConstraintsTemplate(DbSchemaAdapter.Dialect);
                        template.GetConstraints(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            while (reader.Read())
                            {
                                if (!Convert.IsDBNull(reader["CONSTRAINT_NAME"]))
                                {
                                    constraintNames.Add(reader["CONSTRAINT_NAME"].ToString());
                                }
                            }
                        }

                        return constraintNames;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        #endregion

        #region DB Version Updates

        /// <summary>
        /// Gets the last update versions of the specified entities.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <returns></returns>
        public IDictionary<string, ulong> GetLastUpdateVersionsOfEntities(string[] entities)
        {
            // A null or empty array returns null, not an empty dictionary. Rows with a null name
            // or version are skipped, and an entity name returned twice makes Dictionary.Add throw
            // ArgumentException.
            if (entities == null || entities.Length == 0)
            {
                return null;
            }

            lock (DbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = DbDataAdapter.GetLastUpdateVersionsOfEntitiesText(entities);
                        cmd.Transaction = CurrentTransaction;

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            Dictionary<string, ulong> dictionary = new Dictionary<string, ulong>();
                            while (reader.Read())
                            {
                                if (!Convert.IsDBNull(reader["EntityName"]) && !Convert.IsDBNull(reader["LastUpdateVersion"]))
                                {
                                    string entity = (string)reader["EntityName"];
                                    ulong lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);

                                    dictionary.Add(entity, lastUpdateVersion);
                                }
                            }

                            return dictionary;
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        #endregion

        #region Operations and transactions

        /// <summary>
        /// Executes the specified model operation against the database.
        /// </summary>
        public void ExecuteOperation(Operation operation, Guid? currentSyncSource)
        {
            // The blob write flag is set before the skip checks, so even a skipped operation lets
            // the next outermost commit start blob cleanup. Operations are skipped while a model
            // is being deserialized or when the element's PersistBehavior is None. The returned
            // version becomes LastUpdateVersion, and CreationVersion too while that is still 0.
            blobWriteAccessInCurrentTransaction = true;

            if (!objectInDeserializingMode && operation.Element.PersistBehavior != PersistBehavior.None)
            {
                ulong version = ExecuteDatabaseOperation((conn, currentVersion) => dbSchemaAdapter.GetCommandFromOperation(conn, operation, currentVersion, currentSyncSource, this), true);
                operation.Element.LastUpdateVersion = version;
                if (operation.Element.CreationVersion == 0)
                {
                    operation.Element.CreationVersion = version;
                }
            }
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // After the first call, later calls find the disposed flag set and do nothing.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Begins a transaction.
        /// </summary>
        public void BeginTransaction()
        {
            // The public entry points take the connection lock only for the call; the transaction
            // and the connection then stay held through TransactionCount until the matching commit
            // or rollback.
            lock (dbConnectionLockObject)
            {
                BeginTransactionInternal();
            }
        }

        /// <summary>
        /// Commits the current transaction.
        /// </summary>
        public void CommitTransaction()
        {
            // Throws when no transaction is open; committing an inner level only lowers
            // TransactionCount.
            if (!TryCommitTransaction())
            {
                throw new InvalidOperationException("No open transaction");
            }
        }

        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        public void RollbackTransaction()
        {
            // Rolling back an inner level only lowers TransactionCount; the provider rollback
            // happens when the outermost level, at count 1, is rolled back.
            if (!TryRollbackTransaction())
            {
                throw new InvalidOperationException("No open transaction");
            }
        }

        /// <summary>
        /// Tries to commit the current transaction.
        /// </summary>
        public bool TryCommitTransaction()
        {
            lock (dbConnectionLockObject)
            {
                return TryCommitTransactionInternal();
            }
        }

        /// <summary>
        /// Tries to roll back the current transaction.
        /// </summary>
        public bool TryRollbackTransaction()
        {
            lock (dbConnectionLockObject)
            {
                return TryRollbackTransactionInternal();
            }
        }

        /// <summary>
        /// Reads the same embedded XAML as Create and returns its components; the resource stream
        /// is disposed when the method returns.
        /// </summary>
        internal static IEnumerable<InstallationComponent> GetSystemObjectsInstallationComponents()
        {
            using (Stream batchesStream = typeof(DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemObjects.xaml"))
            {
                return (XamlServices.Load(batchesStream) as InstallationGroup).Components;
            }
        }

        #endregion

        #region DeserializeModel

        /// <summary>
        /// Takes the model lock first and then the connection lock. While deserializing, change
        /// tracking is off and ExecuteOperation is suppressed; both are restored in finally,
        /// tracking to its earlier value. HasBatchInstalled is passed so the deserializer can test
        /// which batches exist.
        /// </summary>
        internal void DeserializeModel(DataModel.Model model)
        {
            lock (model.ModelLockObject)
            {
                // We can deserialize entities in a model even if they 
                // contain features that are not installed yet!
                objectInDeserializingMode = true;
                var oldTrackingState = model.TrackChanges;
                model.TrackChanges = false;

                try
                {
                    lock (dbConnectionLockObject)
                    {
                        DbConnection connection = GetConnection();

                        try
                        {
                            CreateModelDeserializer(connection).DeserializeModel(HasBatchInstalled, model);
                        }
                        finally
                        {
                            ReleaseConnection();
                        }
                    }
                }
                finally
                {
                    model.TrackChanges = oldTrackingState;
                    objectInDeserializingMode = false;
                }
            }

        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Runs each non-blank block produced by the separator regex as its own command in the
        /// current transaction. A failing block stops the loop, and earlier blocks stay executed
        /// unless an enclosing transaction is rolled back.
        /// </summary>
        internal void SplitAndExecuteScript(string script)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    string[] sqlCommandBlocks = regex.Split(script);

                    foreach (string sqlCommand in sqlCommandBlocks)
                    {
                        if (!string.IsNullOrWhiteSpace(sqlCommand))
                        {
                            using (DbCommand cmd = connection.CreateCommand())
                            {
                                cmd.Connection = connection;
                                cmd.CommandText = sqlCommand;
                                cmd.CommandType = CommandType.Text;
                                cmd.Transaction = CurrentTransaction;
                                cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Sends the whole script as a single command without splitting on separators; scripts with
        /// separator lines go through SplitAndExecuteScript instead.
        /// </summary>
        internal void ExecuteScript(string script)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.Connection = connection;
                        cmd.CommandText = script;
                        cmd.CommandType = CommandType.Text;
                        cmd.Transaction = CurrentTransaction;
                        cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// First asks whether the install batch table exists and reads it only when the scalar is
        /// 1, so a fresh database yields an empty list. The same command object is reused with new
        /// text for the second query, column ordinals are looked up once by name, and a DBNull
        /// feature column becomes a null FeatureGuid.
        /// </summary>
        internal IEnumerable<InstalledBatchInformation> GetInstalledBatches()
        {
            IList<InstalledBatchInformation> installedBatches = new List<InstalledBatchInformation>();
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.CheckInstallBatchTableInstalled(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        if (Convert.ToInt32(cmd.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture) == 1)
                        {
                            template = new DataTemplates(DbDataAdapter.Dialect);
                            template.InstalledBatches(TenantSchema);

                            cmd.CommandText = template.TransformText();

                            using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                            {
                                var guidOrdinal = reader.GetOrdinal("SYS_BatchUuid");
                                var mandatoryOrdinal = reader.GetOrdinal("SYS_Mandatory");
                                var featureUuidOrdinal = reader.GetOrdinal("Relation_SYS_InstalledFeature");

                                while (reader.Read())
                                {
                                    installedBatches.Add(new InstalledBatchInformation()
                                    {
                                        ComponentUuid = (Guid)reader[guidOrdinal],
                                        Mandatory = (bool)reader[mandatoryOrdinal],
                                        FeatureGuid = reader[featureUuidOrdinal] != DBNull.Value ? (Guid?)reader[featureUuidOrdinal] : null
                                    });
                                }
                                reader.Close();
                            }
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return installedBatches;
        }

        /// <summary>
        /// The four bootstrapping components listed here are not recorded, and the call returns
        /// without touching the database; RemoveInstalledBatch rejects the same uuids. Any other
        /// batch is inserted in its own transaction level, rolled back and rethrown on failure.
        /// </summary>
        internal void AddInstalledBatch(Guid batchGuid, bool mandatory, Guid? featureGuid)
        {
            Guid[] bootstrappingInstallationComponents = { new Guid("afd1562b-a55a-4be0-b82f-93dbf1da77d7"), new Guid("65c47852-eea9-4926-942d-dec052c80e4b"), new Guid("12F89B1C-0246-4EE3-90AA-346E7ED63EDB"), new Guid("1265BE1D-2A7F-4F95-8385-3AF10A8AE280") };
            if (!bootstrappingInstallationComponents.Contains(batchGuid))
            {
                lock (dbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();
                    try
                    {
                        BeginTransactionInternal();
                        try
                        {
                            using (DbCommand cmd = connection.CreateCommand())
                            {
                                var template = new DataTemplates(DbDataAdapter.Dialect);
                                template.AddInstalledBatch(TenantSchema);

                                cmd.CommandText = template.TransformText();
                                cmd.Transaction = CurrentTransaction;

                                DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                                parameter.ParameterName = "@guid";
                                parameter.DbType = DbType.Guid;
                                parameter.Value = batchGuid;
                                cmd.Parameters.Add(parameter);

                                parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                                parameter.ParameterName = "@feature";
                                parameter.DbType = DbType.Guid;
                                // A feature guid with a value is sent as that Guid; without one
                                // DBNull is sent.
                                parameter.Value = featureGuid.HasValue ? featureGuid : (object)DBNull.Value;
                                cmd.Parameters.Add(parameter);

                                parameter = dbDataAdapter.CreateParameter(cmd, typeof(bool));
                                parameter.ParameterName = "@mandatory";
                                parameter.DbType = DbType.Boolean;
                                parameter.Value = mandatory;
                                cmd.Parameters.Add(parameter);

                                cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                            }

                            TryCommitTransaction();
                        }
                        catch (Exception)
                        {
                            TryRollbackTransaction();
                            throw;
                        }
                    }
                    finally
                    {
                        ReleaseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Bootstrapping components throw instead of being removed; all others go through
        /// ExecuteInstallationTemplate in a transaction of their own.
        /// </summary>
        internal void RemoveInstalledBatch(Guid batchGuid)
        {
            Guid[] bootstrappingInstallationComponents = { new Guid("afd1562b-a55a-4be0-b82f-93dbf1da77d7"), new Guid("65c47852-eea9-4926-942d-dec052c80e4b"), new Guid("12F89B1C-0246-4EE3-90AA-346E7ED63EDB"), new Guid("1265BE1D-2A7F-4F95-8385-3AF10A8AE280") };
            if (bootstrappingInstallationComponents.Contains(batchGuid))
            {
                throw new ArgumentException("This installation component cannot be removed!");
            }

            ExecuteInstallationTemplate(batchGuid, "RemoveInstalledBatch");
        }

        /// <summary>
        /// Reads SYS_FeatureUuid from every returned row; the value is cast directly, so a DBNull
        /// value throws InvalidCastException.
        /// </summary>
        internal IEnumerable<Guid> GetInstalledFeatures()
        {
            IList<Guid> installedFeatures = new List<Guid>();
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.InstalledFeatures(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        using (DbDataReader reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            while (reader.Read())
                            {
                                installedFeatures.Add((Guid)reader["SYS_FeatureUuid"]);
                            }

                            reader.Close();
                        }
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return installedFeatures;
        }

        internal void AddInstalledFeature(Guid featureGuid)
        {
            ExecuteInstallationTemplate(featureGuid, "AddInstalledFeature");
        }

        internal void RemoveInstalledFeature(Guid featureGuid)
        {
            ExecuteInstallationTemplate(featureGuid, "RemoveInstalledFeature");
        }

        /// <summary>
        /// Runs arbitrary SQL text and converts the scalar to int with the invariant culture; a
        /// null scalar, as returned when there are no rows, converts to 0.
        /// </summary>
        internal int ExecuteScalarQuery(string query)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.EnsureOpenConnection(RetryStrategy);
                        cmd.CommandText = query;
                        cmd.Transaction = CurrentTransaction;
                        return Convert.ToInt32(cmd.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Runs one cleanup round on the calling thread: with runsInBackground false the worker
        /// does not wait for the signal, ignores the end flag, stops once a read finds no garbage
        /// rows, and rethrows errors to the caller.
        /// </summary>
        internal void DoBlobCleanup()
        {
            BlobGarbageCleanupWorker(false);
        }

        internal int DoDeadCleanup(DateTime? dateTreshold, bool serverGeneratedTime = false)
        {
            if (dateTreshold != null || serverGeneratedTime)
            {
                // Like the other helpers, this takes dbConnectionLockObject around the shared
                // connection.
                lock (dbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            var template = new DataTemplates(DbDataAdapter.Dialect);
                            template.CleanupGraveyard(TenantSchema, serverGeneratedTime);

                            cmd.CommandText = template.TransformText();
                            cmd.Transaction = CurrentTransaction;

                            if (!serverGeneratedTime)
                            {
                                DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                                parameter.ParameterName = "@deletionDate";
                                parameter.DbType = DbType.DateTime;

                                // The predicate chooses between the date and DBNull; the outer
                                // check already guarantees a value whenever this branch runs.
                                dateTreshold.AddAsParameterValue(parameter, DBNull.Value, () => dateTreshold.HasValue);

                                cmd.Parameters.Add(parameter);
                            }

                            return cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                        }
                    }
                    finally
                    {
                        ReleaseConnection();
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Groups the identifications by entity uuid and resolves each group to its model entity.
        /// Without table-valued parameters each object is selected with VersionInfoOnly, marked
        /// deleted and saved, one round trip per object. With them, a SYS_GuidList table carries
        /// all uuids of one entity to a single operation built by the SQL Server data adapter.
        /// </summary>
        internal void DeleteObjects(DataModel.Model model, Environment environment, IEnumerable<EntityObjectIdentification> objects, Guid? currentSyncSource)
        {
            var entitiesObjectsToDelete = objects.GroupBy(obj => obj.EntityUuid).Select(g => new KeyValuePair<ModelEntityBase, IEnumerable<EntityObjectIdentification>>(model.Entities.FirstOrDefault(e => e.ElementGuid == g.Key), g));

            if (!SupportsTableValuedParameters)
            {
                foreach (KeyValuePair<ModelEntityBase, IEnumerable<EntityObjectIdentification>> entityDeletes in entitiesObjectsToDelete)
                {
                    foreach (EntityObjectIdentification entityObjectIdentification in entityDeletes.Value)
                    {
                        // Fetch the object to mark it as deleted to trigger all client side processing of the deleted object
                        ICollection<EntityObject> entities = Select(string.Format(CultureInfo.InvariantCulture, "From X In {0} Where X.{0}Uuid = @ObjectToDeleteUuid Select X With ( VersionInfoOnly )", entityDeletes.Key.Name), model, new SelectSettings() { MaxRowCount = 1, Environment = environment }, new[] { new QueryParameter("@ObjectToDeleteUuid", entityObjectIdentification.ObjectUuid) }, null);
                        // MaxRowCount 1 limits the read; an object that no longer exists yields an
                        // empty result and is skipped without error.
                        if (entities.Count > 0)
                        {
                            entities.First().MarkAsDeleted();
                            SaveObject(entities.First());
                        }
                    }
                }
            }
            else
            {
                var deleteParameterTable = new DataTable("SYS_GuidList");
                deleteParameterTable.Columns.Add("ElementUuid", typeof(Guid));

                foreach (KeyValuePair<ModelEntityBase, IEnumerable<EntityObjectIdentification>> entityDeletes in entitiesObjectsToDelete)
                {
                    // One table instance is reused for every entity: cleared, refilled with that
                    // entity's uuids, then handed to the operation.
                    deleteParameterTable.Clear();
                    foreach (EntityObjectIdentification entityObjectIdentification in entityDeletes.Value)
                    {
                        deleteParameterTable.Rows.Add(entityObjectIdentification.ObjectUuid);
                    }

                    // The cast throws InvalidCastException unless the data adapter is an
                    // SqlDataAdapter, so this branch needs one whenever table-valued parameters
                    // are reported as supported.
                    ExecuteDatabaseOperation((conn, version) => ((SqlDataAdapter)dbDataAdapter).GetCommandFromObjects(conn, entityDeletes.Key, deleteParameterTable, currentSyncSource), entityDeletes.Key.SyncBehavior != SyncContent.ModelOnly && entityDeletes.Key.SyncBehavior != SyncContent.None);
                }
            }
        }

        /// <summary>
        /// The scalar is cast straight to int, so the command text has to return an int value.
        /// </summary>
        internal int GetLocalModelVersion()
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        cmd.CommandText = dbSchemaAdapter.GetLocalModelVersionCommandText();
                        cmd.Transaction = CurrentTransaction;

                        return (int)cmd.ExecuteScalarWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// The background worker raises this on its own thread with null event arguments, so
        /// handlers run on that thread.
        /// </summary>
        internal void OnBlobGarbageCleanupFinished(EventArgs e)
        {
            if (BlobGarbageCleanupFinished != null)
            {
                BlobGarbageCleanupFinished(this, e);
            }
        }

        /// <summary>
        /// Exposes the set used by HasBatchInstalled, so it can be passed as InstalledBatchesCache
        /// in another client's settings and shared as the same object.
        /// </summary>
        internal HashSet<Guid> InstalledBatchesCache
        {
            get { return installedBatches; }
        }

        /// <summary>
        /// True exactly when the install batch table check returns 1, the same query
        /// GetInstalledBatches runs before reading.
        /// </summary>
        internal bool SupportsOwnership()
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.CheckInstallBatchTableInstalled(TenantSchema);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        return (Convert.ToInt32(cmd.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture) == 1);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Saves the specified object, including its blobs.
        /// </summary>
        internal void SaveObject(EntityObject obj, bool forceAddingUnreadBlobsToGarbageCollection, DataModel.Model model = null)
        {
            // Blobs go to blob storage first, and the returned map of blob ids per property feeds
            // the database command. An entity with blob properties marks blob write access even
            // when BlobStorage is null, and a null map is passed then. Versions are assigned the
            // same way as in ExecuteOperation.
            IDictionary<string, BlobIdProcessing> blobGuids = null;

            if (obj.Entity.BinaryBlobProperties.Count() > 0)
            {
                blobWriteAccessInCurrentTransaction = true;
                if (BlobStorage != null)
                {
                    blobGuids = BlobStorage.SaveObject(obj, forceAddingUnreadBlobsToGarbageCollection);
                }
            }

            ulong version = ExecuteDatabaseOperation((conn, currentVersion) => dbDataAdapter.GetCommandFromObject(conn, obj, currentVersion, blobGuids, model), obj.Entity.SyncBehavior != SyncContent.ModelOnly && obj.Entity.SyncBehavior != SyncContent.None);
            obj.LastUpdateVersion = version;
            if (obj.CreationVersion == 0)
            {
                obj.CreationVersion = version;
            }
        }

        /// <summary>
        /// Determines whether the specified installation batch is installed.
        /// </summary>
        internal bool HasBatchInstalled(Guid batchUuid)
        {
            // A null set counts every batch as installed; Create fills the set on every path that
            // returns, so null occurs only before Create assigns it.
            if (installedBatches == null)
            {
                return true;
            }

            return installedBatches.Contains(batchUuid);
        }

        #endregion

        #region Localization

        /// <summary>
        /// Gets the existing localized columns in database for the specified properties.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>A list of existing localized columns.</returns>
        internal IEnumerable<string> GetExistingLocalizedColumnsForProperties(IEnumerable<Culture> cultures, IEnumerable<ModelProperty> properties)
        {
            // One database round trip per property, each taking the connection lock on its own.
            var fields = new List<string>();

            foreach (var property in properties)
            {
                fields.AddRange(GetExistingLocalizedColumnsForProperty(cultures, property));
            }

            return fields;
        }

        /// <summary>
        /// Gets the existing localized columns in database for the specified property.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <param name="property">The property.</param>
        /// <returns>A list of existing localized columns.</returns>
        internal IEnumerable<string> GetExistingLocalizedColumnsForProperty(IEnumerable<Culture> cultures, ModelProperty property)
        {
            // Adds the first column of each returned row as a column name for the given property.
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                var fields = new List<string>();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new SchemaTemplates(DbDataAdapter.Dialect);
                        template.GetExistingLocalizedColumnsByProperty(TenantSchema, property);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        using (DbDataReader reader = cmd.ExecuteReaderProxyWithRetry(RetryStrategy))
                        {
                            while (reader.Read())
                            {
                                var field = reader.GetString(0);
                                if (!Convert.IsDBNull(field))
                                {
                                    fields.Add(field);
                                }
                            }
                        }
                    }

                    return fields;
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Gets a list of localized values.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>A list of localized values indicating if they already have been localized or not.</returns>
        internal List<KeyValuePair<TextProperty, bool>> HaveColumnsBeenLocalized(IEnumerable<Culture> cultures, IEnumerable<TextProperty> properties)
        {
            // Runs one query per property and keeps the results in input order.
            var result = new List<KeyValuePair<TextProperty, bool>>();

            foreach (var property in properties)
            {
                result.Add(HasColumnBeenLocalized(cultures, property));
            }

            return result;
        }

        /// <summary>
        /// Gets a value indicating whether the column of the specified property has been localized.
        /// </summary>
        /// <param name="cultures">The cultures.</param>
        /// <param name="property">The property.</param>
        /// <returns>The property together with a value indicating if it already has been localized or not.</returns>
        internal KeyValuePair<TextProperty, bool> HasColumnBeenLocalized(IEnumerable<Culture> cultures, TextProperty property)
        {
            // Converts the scalar with Convert.ToBoolean and pairs it with the property.
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();

                try
                {
                    using (DbCommand cmd = connection.CreateCommand())
                    {
                        var template = new SchemaTemplates(DbDataAdapter.Dialect);
                        template.HasColumnBeenLocalized(TenantSchema, property);

                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        var result = new KeyValuePair<TextProperty, bool>(property, Convert.ToBoolean(cmd.ExecuteScalarWithRetry(RetryStrategy)));

                        return result;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        #endregion

        #region protected methods and properties
        /// <summary>
        /// Gets a value indicating whether the blob garbage collection should be skipped.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the blob garbage collection is skipped; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool SkipBlobGarbageCollection
        {
            // Derived clients override this to make the cleanup worker return at once without
            // opening any connection.
            get { return false; }
        }

        /// <summary>
        /// Hooks for derived clients; the base implementations do nothing.
        /// </summary>
        internal virtual void PrepareQuery(AstStatement astStatement, DataModel.Model model, IEnumerable<QueryParameter> parameters, SelectSettings settings)
        {
        }

        internal virtual void ClearPreparedQueries(bool clearCached = false)
        {
        }

        /// <summary>
        /// Gives derived classes the same lock object the helpers here use, so their code
        /// synchronizes with these helpers.
        /// </summary>
        protected object DbConnectionLockObject
        {
            get { return dbConnectionLockObject; }
        }

        /// <summary>
        /// Null when no transaction is open; helpers bind it to their commands in both states.
        /// </summary>
        protected internal DbTransaction CurrentTransaction
        {
            get { return currentTransaction; }
        }

        /// <summary>
        /// Sets culture and UI culture of the calling thread; the change stays on the thread after
        /// the call, and nothing happens when no user culture is set.
        /// </summary>
        protected internal void SetThreadCulture()
        {
            if (CurrentUserCulture != null)
            {
                Thread.CurrentThread.CurrentCulture = CurrentUserCulture;
                Thread.CurrentThread.CurrentUICulture = CurrentUserCulture;
            }
        }

        /// <summary>
        /// Gets the database connection.
        /// </summary>
        /// <returns>Returns an open database connection.</returns>
        protected internal virtual DbConnection GetConnection()
        {
            // Creates and opens the shared connection on first use and reuses it while it exists.
            // The helpers here call it under dbConnectionLockObject and pair it with
            // ReleaseConnection. If opening fails, the connection is force-released and the error
            // rethrown, so the next call starts over; with a transaction open the force release
            // keeps it.
            if (databaseConnection == null)
            {
                try
                {
                    databaseConnection = dbFactory.CreateConnection();
                    databaseConnection.ConnectionString = dbConnectionString;
                    databaseConnection.OpenWithRetry(RetryStrategy);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Severe, "GetConnection: {0}\r\n{1}", ex.Message, ex.StackTrace);
                    ReleaseConnection(true);
                    throw;
                }
            }

            return databaseConnection;
        }

        /// <summary>
        /// Creates and opens a database connection.
        /// </summary>
        /// <returns>
        /// Returns an open database connection.
        /// </returns>
        protected internal DbConnection CreateAndOpenConnection()
        {
            // Returns a new open connection that the caller owns and has to dispose; it is
            // independent of the shared connection and the current transaction. On failure the
            // connection is disposed before rethrowing.
            DbConnection connection = null;

            try
            {
                connection = dbFactory.CreateConnection();
                connection.ConnectionString = dbConnectionString;
                connection.OpenWithRetry(RetryStrategy);
                return connection;
            }
            catch
            {
                if (connection != null)
                {
                    connection.Dispose();
                }

                throw;
            }
        }

        /// <summary>
        /// Releases the current database connection based on the <see cref="DatabaseConnectionMode" /> setting.
        /// </summary>
        /// <param name="forceClose">Indicates whether the current database connection must be closed regardless.</param>
        protected internal void ReleaseConnection(bool forceClose = false)
        {
            // The shared connection is disposed only in CloseAndReopen mode or when forced, and
            // even then only with no transaction open, because the transaction lives on that
            // connection. In KeepOpen mode without force it stays open between calls.
            if (databaseConnection != null && (DatabaseConnectionMode == DatabaseConnectionMode.CloseAndReopen || forceClose))
            {
                if (TransactionCount == 0)
                {
                    databaseConnection.Dispose();
                    databaseConnection = null;
                }
            }
        }

        /// <summary>
        /// Gets the connection string for the specified settings.
        /// </summary>
        protected virtual string GetConnectionString(DbClientSettings settings)
        {
            // Base version for SQL Server: AsynchronousProcessing and MultipleActiveResultSets are
            // switched on, so "Server=s;Database=d" gains both keywords; multiple active result
            // sets let several readers stay open on one connection.
            var builder = new SqlConnectionStringBuilder(settings.ConnectionString) { AsynchronousProcessing = true, MultipleActiveResultSets = true };
            return builder.ToString();
        }

        protected System.Data.Common.DbDataAdapter GetDataAdapter()
        {
            // Creates a new provider data adapter on every call.
            return dbFactory.CreateDataAdapter();
        }

        /// <summary>
        /// Runs each non-blank separator block by overwriting this command's CommandText, so
        /// afterwards it holds the last block; transaction and parameters of the command stay as
        /// they were.
        /// </summary>
        protected void SplitAndExecuteCommandsInTransaction(DbCommand command)
        {
            if (command != null && command.CommandText != null && command.CommandText.Length > 0)
            {
                foreach (string sqlCommand in regex.Split(command.CommandText).Where(c => !string.IsNullOrEmpty(c.Trim())))
                {
                    command.CommandText = sqlCommand;
                    command.ExecuteNonQueryWithRetry(RetryStrategy);
                }
            }
        }

        #endregion

        #region Transaction processing
        /// <summary>
        /// Begins a transaction.
        /// </summary>
        protected void BeginTransactionInternal()
        {
            // Only the outermost level starts a provider transaction; nested calls just increment
            // TransactionCount. The counter rises only after BeginTransaction succeeds, so a
            // failure leaves it at 0. Every caller here holds the connection lock. The release in
            // finally keeps the connection once the transaction exists and disposes it after a
            // failed begin in CloseAndReopen mode.
            LogTransactionInformation(true);

            if (TransactionCount == 0)
            {
                DbConnection dbConnection = GetConnection();
                try
                {
                    currentTransaction = RetryStrategy.Execute(() => dbConnection.BeginTransaction(), () => "DbClient.BeginTransactionInternal", () => "DbClient.BeginTransactionInternal");
                    ++TransactionCount;
                }
                finally
                {
                    ReleaseConnection();
                }
            }
            else
            {
                ++TransactionCount;
            }
        }

        /// <summary>
        /// Tries to commit a transaction.
        /// </summary>
        /// <returns>
        /// Returns a value indicating whether there was a running transaction.
        /// </returns>
        protected bool TryCommitTransactionInternal()
        {
            // With no open transaction it logs a warning with a stack trace and returns false. At
            // level 1 the provider transaction is committed with retry, disposed and cleared, blob
            // cleanup is requested, and the blob flag reset; deeper levels only decrement. If
            // Commit throws, count and transaction stay unchanged. The release after the decrement
            // closes the connection at 0 in CloseAndReopen mode.
            LogTransactionInformation(false);

            if (TransactionCount == 0)
            {
                Logger.Write(LogLevel.Warning, () =>
                {
                    var stackTrace = new StackTrace(true);
                    return string.Format("Trying to commit non-existing transaction at:\r\n{0}", stackTrace.ToString());
                });
                return false;
            }

            if (TransactionCount == 1)
            {
                RetryStrategy.Execute(() => currentTransaction.Commit(), () => "DbClient.TryCommitTransactionInternal", () => "DbClient.TryCommitTransactionInternal");
                currentTransaction.Dispose();
                currentTransaction = null;
                InitiateBlobCleanup();
                blobWriteAccessInCurrentTransaction = false;
            }

            --TransactionCount;

            ReleaseConnection();
            return true;
        }

        /// <summary>
        /// Tries to rollback a transaction.
        /// </summary>
        /// <returns>
        /// Returns a value indicating whether there was a running transaction.
        /// </returns>
        protected bool TryRollbackTransactionInternal()
        {
            // Mirrors the commit: no transaction gives a warning and false, deeper levels only
            // decrement, and level 1 rolls back the provider transaction with retry. When that
            // rollback throws, the transaction is disposed where possible, the count is
            // decremented, the connection force-released and true returned; blob cleanup is not
            // requested on that path.
            LogTransactionInformation(false);

            if (TransactionCount == 0)
            {
                Logger.Write(LogLevel.Warning, () =>
                {
                    var stackTrace = new StackTrace(true);
                    return string.Format("Trying to roll back non-existing transaction at:\r\n{0}", stackTrace.ToString());
                });
                return false;
            }

            if (TransactionCount == 1)
            {
                try
                {
                    RetryStrategy.Execute(() => currentTransaction.Rollback(), () => "DbClient.TryRollbackTransactionInternal", () => "DbClient.TryRollbackTransactionInternal");
                }
                catch (Exception ex)
                {
                    // When a transaction times out, a subsequent rollback call will raise an exception. This seems to have sideeffects when using with compact, reopening a connection or starting a new transaction
                    Logger.Write(LogLevel.Warning, "Error during Rollback, disposing connection/transaction: {0}\r\n{1}", ex.Message, ex.StackTrace);
                    // Disposal errors are logged and ignored, and currentTransaction is cleared
                    // whether or not Dispose succeeded.
                    DbTransaction foo = currentTransaction;
                    if (foo != null)
                    {
                        try
                        {
                            foo.Dispose();
                        }
                        catch (Exception ex2)
                        {
                            Logger.Write(LogLevel.Warning, "Could not dispose transaction: {0}\r\n{1}", ex2.Message, ex2.StackTrace);
                        }

                        currentTransaction = null;
                    }

                    --TransactionCount;
                    // Swallow exception, execute rest of method as a rollback succeeded
                    ReleaseConnection(true);

                    // Pretend that we are done
                    return true;
                }

                currentTransaction.Dispose();
                currentTransaction = null;
                InitiateBlobCleanup();
                blobWriteAccessInCurrentTransaction = false;
            }

            --TransactionCount;

            ReleaseConnection();
            return true;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Shortcut used by DeleteObjects: saves without forcing unread blobs into garbage
        /// collection and without passing a model.
        /// </summary>
        private void SaveObject(EntityObject obj)
        {
            SaveObject(obj, false);
        }

        /// <summary>
        /// Runs once. With transactions open it calls RollbackTransaction a single time; at a
        /// nesting depth above 1 that only lowers the count, and the finally disposes the provider
        /// transaction directly. Rollback errors are swallowed. The worker is stopped by setting
        /// the end flag, signalling and joining, which waits until it reaches its next flag check.
        /// The shared connection is then disposed whatever the mode.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing == true)
                {
                    if (TransactionCount > 0 && currentTransaction != null)
                    {
                        Logger.Write(LogLevel.Warning, "Implicitly rolling back {0} transactions during dispose.", TransactionCount);
                        try
                        {
                            RollbackTransaction();
                        }
                        catch
                        {
                        }
                        finally
                        {
                            if (currentTransaction != null)
                            {
                                currentTransaction.Dispose();
                            }
                        }
                    }

                    Thread workerThread = blobGarbageCleanupWorkerThread;
                    if (workerThread != null)
                    {
                        blobGarbageCleanupWorkerEndFlag = true;
                        blobGarbageSignalEvent.Set();
                        workerThread.Join();
                    }

                    if (databaseConnection != null)
                    {
                        databaseConnection.Dispose();
                        databaseConnection = null;
                    }
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Does nothing when cleanup is disabled or no blob was written in the transaction.
        /// Otherwise it starts the below-normal-priority background worker when none exists, which
        /// also covers a worker that ended after an error, and then signals it. A background thread
        /// does not keep the process alive.
        /// </summary>
        private void InitiateBlobCleanup()
        {
            if (CleanupBlobGarbageCollection && blobWriteAccessInCurrentTransaction)
            {
                lock (blobGarbageCleanupWorkerThreadLockObject)
                {
                    if (blobGarbageCleanupWorkerThread == null)
                    {
                        blobGarbageCleanupWorkerThread = new Thread(() => BlobGarbageCleanupWorker(true))
                        {
                            Priority = ThreadPriority.BelowNormal,
                            IsBackground = true
                        };

                        blobGarbageCleanupWorkerThread.Start();
                    }
                }

                blobGarbageSignalEvent.Set();
            }
        }

        /// <summary>
        /// In background mode it waits for the signal, then repeats rounds until a read finds no
        /// garbage rows, raises BlobGarbageCleanupFinished and waits again. Each round reads rows
        /// on a fresh connection, deletes each blob from BlobStorage, then removes the rows through
        /// DeleteBlobGarbage on another fresh connection. The end flag is checked between steps and
        /// per row; once set, it raises the event and exits.
        /// </summary>
        private void BlobGarbageCleanupWorker(bool runsInBackground)
        {
            if (SkipBlobGarbageCollection)
            {
                Logger.Write(LogLevel.Info, "Skipping blob garbage collection.");
                return;
            }

            List<BlobGarbageRow> blobGarbageCollection = new List<BlobGarbageRow>();

            try
            {
                do
                {
                    if (runsInBackground)
                    {
                        // Blocks until InitiateBlobCleanup or Dispose signals; the auto-reset
                        // event clears itself on release.
                        blobGarbageSignalEvent.WaitOne();
                    }

                    bool blobCleanupRequired;
                    do
                    {
                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }

                        blobGarbageCollection.Clear();

                        string blobGarbageCommand = DbDataAdapter.GetGarbageBlobCommandText();

                        // don't open the connection before the GetGarbageBlobCommand permission check fails!
                        var queryConnection = dbFactory.CreateConnection();
                        queryConnection.ConnectionString = dbConnectionString;
                        queryConnection.OpenWithRetry(RetryStrategy);

                        try
                        {
                            // This method may run in a different thread,
                            // so we cannot get or create a command here (lifecycle management
                            // in a different thread makes caching commands impossible)!
                            var command = queryConnection.CreateCommand();
                            command.CommandText = blobGarbageCommand;
                            command.CommandType = CommandType.Text;

                            if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                            {
                                OnBlobGarbageCleanupFinished(null);
                                return;
                            }

                            using (DbDataReader bgReader = command.ExecuteReaderWithRetry(RetryStrategy))
                            {
                                var elementUuidOrdinal = bgReader.GetOrdinal("SYS_ElementUuid");
                                var propertyOrdinal = bgReader.GetOrdinal("SYS_PropertyUuid");
                                var blobGarbageUuidOrdinal = bgReader.GetOrdinal("SYS_BlobGarbageUuid");

                                while (bgReader.Read())
                                {
                                    if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                                    {
                                        OnBlobGarbageCleanupFinished(null);
                                        return;
                                    }

                                    blobGarbageCollection.Add(new BlobGarbageRow
                                    {
                                        ElementUuid = (Guid)bgReader[elementUuidOrdinal],
                                        PropertyUuid = (Guid)bgReader[propertyOrdinal],
                                        BlobUuid = (Guid)bgReader[blobGarbageUuidOrdinal]
                                    });
                                }
                            }
                        }
                        finally
                        {
                            queryConnection.Close();
                            queryConnection.Dispose();
                        }

                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }

                        // Finding rows means the inner loop reads again after deleting them; only
                        // a read that finds nothing ends it.
                        if (blobGarbageCollection.Count > 0)
                        {
                            blobCleanupRequired = true;

                            foreach (var row in blobGarbageCollection)
                            {
                                BlobStorage.DeleteBlob(row.BlobUuid, row.ElementUuid, row.PropertyUuid);
                            }

                            if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                            {
                                OnBlobGarbageCleanupFinished(null);
                                return;
                            }

                            queryConnection = dbFactory.CreateConnection();
                            queryConnection.ConnectionString = dbConnectionString;
                            queryConnection.OpenWithRetry(RetryStrategy);

                            try
                            {
                                // This method may run in a different thread,
                                // so we cannot get or create a command here (lifecycle management
                                // in a different thread makes caching commands impossible)!
                                DeleteBlobGarbage(queryConnection, blobGarbageCollection);
                            }
                            finally
                            {
                                queryConnection.Close();
                                queryConnection.Dispose();
                            }
                        }
                        else
                        {
                            blobCleanupRequired = false;
                        }

                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }
                    }
                    while (blobCleanupRequired == true);

                    OnBlobGarbageCleanupFinished(null);
                }
                while (runsInBackground);
            }
            catch (Exception ex)
            {
                // A background failure ends the worker thread. The thread field is cleared so
                // the next cleanup request starts a new worker.
                if (!runsInBackground)
                {
                    // In foreground mode, as used by DoBlobCleanup, the error reaches the caller
                    // unchanged.
                    throw;
                }

                Logger.Write(LogLevel.Warning, "BlobGarbageCleanupWorker: {0}\r\n{1}", ex.Message, ex.StackTrace);
                lock (blobGarbageCleanupWorkerThreadLockObject)
                {
                    if (!blobGarbageCleanupWorkerEndFlag)
                    {
                        blobGarbageCleanupWorkerThread = null;
                    }
                }
            }
        }

        /// <summary>
        /// Deserializes a DataContract object of type T from an XML string. The string is encoded
        /// as UTF-16 bytes for the reader, external resource resolution is off, and the serializer
        /// accepts up to int.MaxValue objects, ignores extension data and does not preserve object
        /// references. A result that is not a T gives null.
        /// </summary>
        private T ReadObject<T>(string input) where T : class
        {
            var data = new XmlTextReader(new MemoryStream(System.Text.Encoding.Unicode.GetBytes(input)));
            data.XmlResolver = null;
            data.Normalization = false; // We need precise normalization for DataContractSerializer
            return new DataContractSerializer(typeof(T), null, int.MaxValue, true, false, null).ReadObject(data) as T;
        }

        private void ExecuteInstallationTemplate(Guid componentGuid, string templateName)
        {
            lock (dbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                try
                {
                    BeginTransactionInternal();
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                            var template = new DataTemplates(DbDataAdapter.Dialect);
                            if (templateName == "RemoveInstalledBatch")
                            {
                                template.RemoveInstalledBatch(TenantSchema);
                            }
                            else if (templateName == "AddInstalledFeature")
                            {
                                template.AddInstalledFeature(TenantSchema);
                            }
                            else if (templateName == "RemoveInstalledFeature")
                            {
                                template.RemoveInstalledFeature(TenantSchema);
                            }

                            cmd.CommandText = template.TransformText();
                            cmd.Transaction = CurrentTransaction;

                            DbParameter parameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                            parameter.ParameterName = "@guid";
                            parameter.Value = componentGuid;
                            cmd.Parameters.Add(parameter);

                            cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                        }

                        TryCommitTransaction();
                    }
                    catch (Exception)
                    {
                        TryRollbackTransaction();
                        throw;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Logs only at Debug level and only when the logical call context carries a sync session
        /// id. It is called before the counter changes, so the message shows the current value and
        /// the expected next one, e.g. 1 to 2 when nesting a new level. Any logging failure is
        /// swallowed, so it cannot disturb transaction handling.
        /// </summary>
        private void LogTransactionInformation(bool isIncrementing)
        {
            if (Logger.LogLevel == LogLevel.Debug)
            {
                try
                {
                    var sessionId = CallContext.LogicalGetData("DaldaVia.Data.Sync.SessionId");
                    if (sessionId != null)
                    {
                        Logger.Write(LogLevel.Debug, "Transaction for {0} on {1} from {2} to {3} at:\r\n{4}",
                            sessionId, GetType().Name, TransactionCount, TransactionCount + (isIncrementing ? 1 : -1), new StackTrace(true));
                    }
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
