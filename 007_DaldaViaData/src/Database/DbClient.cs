/*
 * Provides the database client that every data operation passes through. Create picks a provider
 * subclass, installs or checks the embedded system batches, caches installed batch ids and
 * attaches local, cloud or no blob storage. Most methods take dbConnectionLockObject, get the
 * shared connection from GetConnection, run a template-built command bound to CurrentTransaction
 * and call ReleaseConnection in finally. Transactions nest through TransactionCount, so only the
 * outermost begin, commit or rollback reaches the database, and one that follows blob writes wakes
 * a background worker that deletes orphaned blobs. Queries are validated, rendered to SQL and
 * streamed into EntityObjects.
 */
namespace DaldaVia.Data.Database
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xaml;
    using System.Xml;
    using Common;
    using Common.Database;
    using Data.Database.StringTemplates;
    using Data.Database.StringTemplates.SubTemplates;
    using DataModel;
    using Install;
    using DaldaVia.Data.Install;
    using Data.Localization;
    using QueryLanguage;
    using Properties;
    using Data.Sync;

    using DbConnectionExtensions = Common.Database.DbConnectionExtensions;
    using Environment = DaldaVia.Data.Environment;
    using Microsoft.Data.SqlClient;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Newtonsoft.Json;
    using System.Xml.Linq;

    #endregion

    public abstract partial class DbClient : IDisposable
    {
        #region Class Methods

        /// <summary>
        /// Builds a ready client in a fixed order: the provider subclass, then the encryption key,
        /// then the optional install or version check, which already runs on the client's
        /// connection, then the installed-batch cache, and last the blob storage. The storage may
        /// read its replica id from the database and copies client.BlobEncryptionKey, so the key
        /// must already be assigned when the storage branches run.
        /// </summary>
        public static DbClient Create(DbClientSettings settings)
        {
            var providerName = settings.ProviderName;

            DbClient client;

            switch (providerName)
            {
                case "Microsoft.Data.SqlClient":
                    // The server provider gets CloseAndReopen mode, so ReleaseConnection disposes
                    // the shared connection whenever no transaction is open. When the settings
                    // carry no retry strategy, it falls back to one built from HandleSqlAzure and
                    // a count of 3.
                    client = new SqlDbClient(settings, settings.TenantSchema) { DatabaseConnectionMode = DatabaseConnectionMode.CloseAndReopen, RetryStrategy = settings.RetryStrategy ?? new RetryStrategy(RetryStrategy.HandleSqlAzure, 3) };
                    break;

                case "System.Data.SqlServerCe.4.0":
                    // CreateCeClient is an internal static delegate property; it starts as
                    // SqlCompactDbClient.CreateInternal, and LegacySyncCe.Register sets it again.
                    client = CreateCeClient(settings);
                    break;

                default:
                    throw new ArgumentException(Resource.DbClient_UnknownProviderName, "providerName");
            }

            // At this point BlobStorage is still null, so the property setter only reaches
            // DbDataAdapter; each storage branch below copies the key onto its new storage itself.
            client.BlobEncryptionKey = settings.BlobEncryptionKey;

            // Both paths read the embedded InstallSystemObjects.xaml resource. Installing takes
            // precedence, so when both flags are set no version check runs.
            if (settings.InstallMissingSystemObjects || settings.PerformVersionCheck)
            {
                using (var input = typeof(DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemObjects.xaml"))
                {
                    var installationGroup = XamlServices.Load(input) as InstallationGroup;
                    var installationManager = InstallationManager.Create(client);
                    if (settings.InstallMissingSystemObjects)
                    {
                        // Installs every component batch the database does not have yet, through
                        // the client created above.
                        installationManager.InstallMissingUpdateBatches(installationGroup.Components);
                    }
                    else if (settings.PerformVersionCheck)
                    {
                        // The filter keeps only batches without a FeatureGuid, so optional feature
                        // batches can never make the version check fail.
                        var componentStatus = installationManager.GetInstallationComponentStatus(installationGroup.Components, ibi => !ibi.FeatureGuid.HasValue);
                        // Fails only when the binaries carry mandatory components that the
                        // database lacks. The client is disposed before the throw so that its
                        // connection is closed. That one flag is masked out of the status attached
                        // to the exception, which leaves the remaining flags for the caller.
                        if ((componentStatus & InstallationComponentStatus.BinariesContainsMoreMandatory) != 0)
                        {
                            client.Dispose();
                            throw new VersionCheckException("Database is missing mandatory installation components") { InstallationComponentStatus = componentStatus & ~InstallationComponentStatus.BinariesContainsMoreMandatory };
                        }
                    }
                }
            }

            // A cache from the settings is used as it is and skips the database query, so this
            // client and the supplier share the same HashSet instance. Otherwise the ids come from
            // GetInstalledBatches, which yields an empty set when the batch table does not exist.
            if (settings.InstalledBatchesCache != null)
            {
                client.installedBatches = settings.InstalledBatchesCache;
            }
            else
            {
                client.installedBatches = new HashSet<Guid>(client.GetInstalledBatches().Select(b => b.ComponentUuid));
            }

            // Default resolves by provider: the server provider stores blobs in cloud storage and
            // every other provider stores them in a local folder.
            var storageType = settings.BlobStorageType;

            if (settings.BlobStorageType == BlobStorageType.Default)
            {
                storageType = settings.ProviderName == "Microsoft.Data.SqlClient" ? BlobStorageType.Azure : BlobStorageType.Local;
            }

            switch (storageType)
            {
                case BlobStorageType.Local:
                    var localPath = string.Empty;

                    // With the server provider the local store lives under the user's Personal
                    // folder. With a file-based provider it is a subfolder next to the database
                    // file named in the connection string.
                    if (settings.ProviderName == "Microsoft.Data.SqlClient")
                    {
                        localPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "daldaViaBlobStore");
                    }
                    else
                    {
                        localPath = GetDatabasePathFromConnectionStringInternal(settings.ConnectionString);
                        localPath = Path.Combine(localPath, "daldavia blob store");
                    }

                    // The replica id from the settings wins; otherwise it is read from the
                    // tenant's sync configuration over the client's own connection.
                    client.BlobStorage = new LocalBlobStorage(localPath, settings.ReplicaId ?? client.GetSyncConfig().ReplicaId);
                    client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                    client.BlobStorage.OpenOrCreateCurrentContainer();
                    break;

                case BlobStorageType.Azure:
                    if (string.IsNullOrEmpty(settings.AzureBlobStorageAccountName))
                    {
                        throw new ArgumentException("AzureBlobStorageAccountName has to be specified for using BlobStorageType.Azure.");
                    }

                    // Exactly one of account key, shared access key or credential must be given:
                    // none raises the first ArgumentException and any two raise the second.
                    var usedAzureBlobStorageAccountKey = !string.IsNullOrEmpty(settings.AzureBlobStorageKey);
                    var usedAzureSharedAccessKey = !string.IsNullOrEmpty(settings.AzureSharedAccessKey);
                    var usedAzureCredential = settings.AzureBlobStorageCredential != null;

                    if (!usedAzureBlobStorageAccountKey && !usedAzureSharedAccessKey && !usedAzureCredential)
                    {
                        throw new ArgumentException("You have to specify either AzureBlobStorageKey, AzureSharedAccessKey or AzureCredential.");
                    }

                    // For example, an account key plus a credential matches the second clause and
                    // is rejected even though no shared access key is set.
                    if (usedAzureBlobStorageAccountKey && usedAzureSharedAccessKey || usedAzureBlobStorageAccountKey && usedAzureCredential || usedAzureSharedAccessKey && usedAzureCredential)
                    {
                        throw new ArgumentException("You have to specify only one of AzureBlobStorageKey, AzureSharedAccessKey or AzureCredential.");
                    }

                    var replicaId = settings.ReplicaId ?? client.GetSyncConfig().ReplicaId;
                    // Account key access may create the container when EnsureBlobContainerExists
                    // is set.
                    if (usedAzureBlobStorageAccountKey)
                    {
                        client.BlobStorage = CloudBlobStorage.Create(settings.AzureBlobStorageAccountName, settings.AzureBlobStorageKey, BlobStorageAccessType.Default, replicaId);
                        client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                        if(settings.EnsureBlobContainerExists)
                        {
                            client.BlobStorage.OpenOrCreateCurrentContainer();
                        }
                    }
                    else
                    {
                        // Shared access key access only opens an existing container and never
                        // creates one.
                        if (usedAzureSharedAccessKey)
                        {
                            client.BlobStorage = CloudBlobStorage.Create(settings.AzureBlobStorageAccountName, settings.AzureSharedAccessKey, BlobStorageAccessType.SharedAccessKey, replicaId);
                            client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                            if (settings.EnsureBlobContainerExists)
                            {
                                client.BlobStorage.OpenCurrentContainer();
                            }
                        }
                        else
                        {
                            // Credential access tries to open or create the container but only
                            // logs a warning when that fails, so Create still returns a client
                            // whose container may not be reachable.
                            client.BlobStorage = CloudBlobStorage.Create(settings.AzureBlobStorageAccountName, settings.AzureBlobStorageCredential, replicaId);
                            client.BlobStorage.BlobEncryptionKey = client.BlobEncryptionKey;
                            if (settings.EnsureBlobContainerExists)
                            {
                                try
                                {
                                    client.BlobStorage.OpenOrCreateCurrentContainer();
                                }
                                catch (Exception exc)
                                {
                                    Logger.Write(LogLevel.Warning, exc, "Error while EnsureBlobContainerExists.");
                                }
                            }
                        }
                    }
                    break;

                case BlobStorageType.None:
                    // None still assigns a NoneBlobStorage instance, so BlobStorage is non-null
                    // after Create for every supported storage type.
                    client.BlobStorage = new NoneBlobStorage();
                    break;

                default:
                    throw new NotSupportedException(string.Format("Unknown blob storage type {0}.", storageType));
            }

            // Assigned last, after storage setup has succeeded; any throw above leaves it unset on
            // a client that is never returned.
            client.UserAccountId = settings.UserAccountId;

            return client;
        }

        /// <summary>
        /// Extracts the folder of the database file. It finds the text after the case-sensitive
        /// "Data Source=", stops at the next semicolon or at the end, strips double quotes,
        /// resolves the value against the current directory and returns its directory. For example,
        /// Data Source="C:\db\tc.sdf";Max Database Size=256 yields C:\db. A null or empty string, a
        /// missing key or an empty value returns an empty string.
        /// </summary>
        private static string GetDatabasePathFromConnectionStringInternal(string connectionString)
        {
            var databasePath = string.Empty;

            if (!string.IsNullOrEmpty(connectionString))
            {
                var startIndex = connectionString.IndexOf("Data Source=", StringComparison.Ordinal);
                if (startIndex >= 0)
                {
                    startIndex += "Data Source=".Length;

                    var endIndex = connectionString.IndexOf(';', startIndex);
                    if (endIndex == -1)
                    {
                        endIndex = connectionString.Length;
                    }

                    if (endIndex > startIndex)
                    {
                        var dataSource = connectionString.Substring(startIndex, endIndex - startIndex).Replace("\"", string.Empty);
                        databasePath = Path.GetDirectoryName(Path.GetFullPath(dataSource));
                    }
                }
            }

            return databasePath;
        }

        #endregion

        /// <summary>
        /// Persists a model-level operation and stamps the element with the version the provider
        /// returns. A CreationVersion of 0 marks an element that was never stored, so its first
        /// save sets both versions to the same value. Nothing is written while DeserializeModel is
        /// loading the model or when the element's PersistBehavior is None.
        /// </summary>
        public void ExecuteOperation(Operation operation, Guid? currentSyncSource)
        {
            // Set even when the write below is skipped, so the next outermost commit or rollback
            // wakes the blob cleanup worker.
            blobWriteAccessInCurrentTransaction = true;

            if (!objectInDeserializingMode && operation.Element.PersistBehavior != PersistBehavior.None)
            {
                var version = ExecuteDatabaseOperation((conn, ver) => dbSchemaAdapter.GetCommandFromOperation(conn, operation, ver, currentSyncSource, this), true);
                operation.Element.LastUpdateVersion = version;

                if (operation.Element.CreationVersion == 0)
                {
                    operation.Element.CreationVersion = version;
                }
            }
        }

        #region Sync

        /// <summary>
        /// Active lookups pass Guid.Empty as the replica id; GetSyncClient binds the replica id
        /// only for deprecated lookups.
        /// </summary>
        internal SyncClient GetActiveSyncClient(Guid deviceId)
        {
            return GetSyncClient(Guid.Empty, deviceId, false);
        }

        #endregion

        /// <summary>
        /// Overridable hook that receives a statement before execution; the base class keeps no
        /// prepared queries, so ClearPreparedQueries has nothing to clear either.
        /// </summary>
        internal virtual void PrepareQuery(AstStatement astStatement, Model model, IEnumerable<QueryParameter> parameters, SelectSettings settings)
        {
            // Intentionally left empty
        }

        internal virtual void ClearPreparedQueries(bool clearCached = false)
        {
            // Intentionally left empty
        }

        /// <summary>
        /// Loads the stored model into the given Model while holding the model lock and then the
        /// connection lock, in that order. objectInDeserializingMode makes ExecuteOperation skip
        /// writes, and TrackChanges is switched off so that loaded elements are not recorded as
        /// edits. Both are restored in finally, even when deserialization throws.
        /// </summary>
        internal void DeserializeModel(Model model)
        {
            lock (model.ModelLockObject)
            {
                objectInDeserializingMode = true;

                var origTrackChanges = model.TrackChanges;
                model.TrackChanges = false;

                try
                {
                    lock (dbConnectionLockObject)
                    {
                        var connection = GetConnection();

                        try
                        {
                            // HasBatchInstalled is passed as a callback. While the batch cache is
                            // still null it answers true for every batch.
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
                    model.TrackChanges = origTrackChanges;
                    objectInDeserializingMode = false;
                }
            }
        }

        /// <summary>
        /// Runs a script as separate commands split by GoSplitRegex. For example, "CREATE TABLE A
        /// (x int)", a line holding GO, and then "CREATE TABLE B (y int)" run as two commands.
        /// Blank pieces are skipped, and every piece joins the current transaction.
        /// </summary>
        internal void SplitAndExecuteScript(string script)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    foreach (var statement in GoSplitRegex.Split(script))
                    {
                        if (!string.IsNullOrWhiteSpace(statement))
                        {
                            using (var command = connection.CreateCommand())
                            {
                                command.Connection = connection;
                                command.CommandText = statement;
                                command.CommandType = CommandType.Text;
                                command.Transaction = CurrentTransaction;

                                command.ExecuteNonQueryWithRetry(RetryStrategy);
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
        /// Unlike SplitAndExecuteScript, sends the whole text as a single command, so batch
        /// separators in it are not interpreted here.
        /// </summary>
        internal void ExecuteScript(string script)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.Connection = connection;
                        command.CommandText = script;
                        command.CommandType = CommandType.Text;
                        command.Transaction = CurrentTransaction;

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the existence check says the installed-batch table is absent.
        /// Otherwise it returns one entry per row, holding the batch uuid, the mandatory flag and
        /// the optional feature.
        /// </summary>
        internal IEnumerable<InstalledBatchInformation> GetInstalledBatches()
        {
            IList<InstalledBatchInformation> installedBatches = new List<InstalledBatchInformation>();

            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        var dataTemplates = new DataTemplates(DbDataAdapter.Dialect);
                        dataTemplates.CheckInstallBatchTableInstalled(TenantSchema);
                        command.CommandText = dataTemplates.TransformText();
                        command.Transaction = CurrentTransaction;

                        // The existence check returns 1 when the table is present; any other value
                        // skips the second query.
                        if (Convert.ToInt32(command.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture) == 1)
                        {
                            // The same command object runs the second query, so it keeps the
                            // transaction bound above.
                            dataTemplates = new DataTemplates(DbDataAdapter.Dialect);
                            dataTemplates.InstalledBatches(TenantSchema);
                            command.CommandText = dataTemplates.TransformText();

                            using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
                            {
                                var batchUuidIndex = reader.GetOrdinal("SYS_BatchUuid");
                                var mandatoryIndex = reader.GetOrdinal("SYS_Mandatory");
                                var featureIndex = reader.GetOrdinal("Relation_SYS_InstalledFeature");

                                while (reader.Read())
                                {
                                    // A DBNull feature column becomes a null FeatureGuid; the
                                    // version check in Create counts only such batches.
                                    installedBatches.Add(new InstalledBatchInformation { ComponentUuid = (Guid)reader[batchUuidIndex], Mandatory = (bool)reader[mandatoryIndex], FeatureGuid = reader[featureIndex] != DBNull.Value ? (Guid?)reader[featureIndex] : (Guid?)null });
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
        /// Records a batch as installed within its own nesting level. If an outer transaction is
        /// open this only joins it, and the real commit happens at the outermost level. Ids listed
        /// in bootstrappingInstallationComponents are skipped silently and never written.
        /// </summary>
        internal void AddInstalledBatch(Guid batchGuid, bool mandatory, Guid? featureGuid)
        {
            if (!bootstrappingInstallationComponents.Contains(batchGuid))
            {
                lock (dbConnectionLockObject)
                {
                    var connection = GetConnection();

                    try
                    {
                        BeginTransactionInternal();

                        try
                        {
                            using (var command = connection.CreateCommand())
                            {
                                var template = new DataTemplates(DbDataAdapter.Dialect);
                                template.AddInstalledBatch(TenantSchema);
                                command.CommandText = template.TransformText();
                                command.Transaction = CurrentTransaction;

                                var param = dbDataAdapter.CreateParameter(command, typeof(Guid));
                                param.ParameterName = "@guid";
                                param.DbType = DbType.Guid;
                                param.Value = batchGuid;
                                command.Parameters.Add(param);

                                param = dbDataAdapter.CreateParameter(command, typeof(Guid));
                                param.ParameterName = "@feature";
                                param.DbType = DbType.Guid;
                                // A missing feature is written as DBNull, so the column stays null
                                // rather than holding an empty Guid.
                                param.Value = featureGuid.HasValue ? featureGuid : (object)DBNull.Value;
                                command.Parameters.Add(param);

                                param = dbDataAdapter.CreateParameter(command, typeof(bool));
                                param.ParameterName = "@mandatory";
                                param.DbType = DbType.Boolean;
                                param.Value = mandatory;
                                command.Parameters.Add(param);

                                command.ExecuteNonQueryWithRetry(RetryStrategy);
                            }

                            // TryCommitTransaction takes dbConnectionLockObject again. Monitor
                            // locks are reentrant, so this succeeds under the lock already held
                            // above.
                            TryCommitTransaction();
                        }
                        catch (Exception)
                        {
                            // Undoes this method's nesting level and rethrows; with an outer
                            // transaction open, only the counter drops.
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
        /// Bootstrapping components are the inverse case of AddInstalledBatch: adding them does
        /// nothing, while removing them throws.
        /// </summary>
        internal void RemoveInstalledBatch(Guid batchGuid)
        {
            if (bootstrappingInstallationComponents.Contains(batchGuid))
            {
                throw new ArgumentException("This installation component cannot be removed!");
            }

            ExecuteInstallationTemplate(batchGuid, "RemoveInstalledBatch");
        }

        /// <summary>
        /// Collects SYS_FeatureUuid from every row the InstalledFeatures template returns, in
        /// reader order.
        /// </summary>
        internal IEnumerable<Guid> GetInstalledFeatures()
        {
            IList<Guid> installedFeatures = new List<Guid>();

            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.InstalledFeatures(TenantSchema);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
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
        /// Runs arbitrary text and converts the first column of the first row to int with the
        /// invariant culture; a null result converts to 0.
        /// </summary>
        internal int ExecuteScalarQuery(string query)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.EnsureOpenConnection(RetryStrategy);
                        command.CommandText = query;
                        command.Transaction = CurrentTransaction;

                        return Convert.ToInt32(command.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Like ExecuteScalarQuery, but binds optional parameters through AddSqlParameters and
        /// returns the raw scalar. When queryParameters is null, no parameters are added.
        /// </summary>
        internal object ExecuteScalar(string query, IEnumerable<QueryParameter> queryParameters)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        if (queryParameters != null)
                        {
                            AddSqlParameters(queryParameters, command);
                        }

                        command.EnsureOpenConnection(RetryStrategy);
                        command.CommandText = query;
                        command.Transaction = CurrentTransaction;

                        return command.ExecuteScalarWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Runs the garbage cleanup on the caller's thread: it drains all pending rows once,
        /// ignores the end flag and rethrows any exception.
        /// </summary>
        internal void DoBlobCleanup()
        {
            BlobGarbageCleanupWorker(false);
        }

        internal int DoDeadCleanup(DateTime? dateTreshold, bool serverGeneratedTime = false)
        {
            lock (dbConnectionLockObject)
            {
            if (dateTreshold != null || serverGeneratedTime)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.CleanupGraveyard(TenantSchema, serverGeneratedTime);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        if (!serverGeneratedTime)
                        {
                            var param = dbDataAdapter.CreateParameter(command, typeof(DateTime));
                            param.ParameterName = "@deletionDate";
                            param.DbType = DbType.DateTime;
                            dateTreshold.AddAsParameterValue(param, DBNull.Value, () => dateTreshold != null);
                            command.Parameters.Add(param);
                        }

                        return command.ExecuteNonQueryWithRetry(RetryStrategy);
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
        /// Groups the deletions by entity uuid and resolves each group to its model entity.
        /// Providers without table-valued parameters load each object's version info and save it as
        /// deleted, which costs one select and one save per object. The others send one command per
        /// entity, carrying all of that entity's object ids in a SYS_GuidList table.
        /// </summary>
        internal void DeleteObjects(Model model, Environment environment, IEnumerable<EntityObjectIdentification> objects, Guid? currentSyncSource)
        {
            // Deferred LINQ query: the grouping and the entity lookup run only when a loop below
            // enumerates it.
            var deletes = from g in objects.GroupBy(obj => obj.EntityUuid) select new KeyValuePair<ModelEntityBase, IEnumerable<EntityObjectIdentification>>(model.Entities.FirstOrDefault(e => e.ElementGuid == g.Key), g);

            if (!SupportsTableValuedParameters)
            {
                foreach (var entityDeletes in deletes)
                {
                    foreach (var obj in entityDeletes.Value)
                    {
                        // The entity name fills both placeholders. For an entity named Project the
                        // query reads From X In Project Where X.ProjectUuid = @ObjectToDeleteUuid
                        // Select X With ( VersionInfoOnly ), limited to one row. Objects that are
                        // already gone return no row and are skipped.
                        var oldObjectEnumerable = Select(string.Format(CultureInfo.InvariantCulture, "From X In {0} Where X.{0}Uuid = @ObjectToDeleteUuid Select X With ( VersionInfoOnly )", entityDeletes.Key.Name), model, new SelectSettings { MaxRowCount = 1, Environment = environment }, new[] { new QueryParameter("@ObjectToDeleteUuid", obj.ObjectUuid) }, null);
                        if (oldObjectEnumerable.Count > 0)
                        {
                            oldObjectEnumerable.First().MarkAsDeleted();
                            SaveObject(oldObjectEnumerable.First());
                        }
                    }
                }
            }
            else
            {
                // One DataTable with a single Guid column named ElementUuid is reused for every
                // entity and cleared before each group, so each command sees only that entity's
                // ids.
                var deleteParameterTable = new DataTable("SYS_GuidList");
                deleteParameterTable.Columns.Add("ElementUuid", typeof(Guid));

                foreach (var entityDeletes in deletes)
                {
                    deleteParameterTable.Clear();

                    foreach (var obj in entityDeletes.Value)
                    {
                        deleteParameterTable.Rows.Add(obj.ObjectUuid);
                    }

                    // This branch runs only when table-valued parameters are supported, and it
                    // casts to SqlDataAdapter to call GetCommandFromObjects. Content sync is
                    // requested unless the entity syncs ModelOnly or None, the same rule
                    // SaveObject uses.
                    ExecuteDatabaseOperation((conn, version) => ((SqlDataAdapter)dbDataAdapter).GetCommandFromObjects(conn, entityDeletes.Key, deleteParameterTable, currentSyncSource), entityDeletes.Key.SyncBehavior != SyncContent.ModelOnly && entityDeletes.Key.SyncBehavior != SyncContent.None);
                }
            }
        }

        /// <summary>
        /// The scalar is cast directly to int, so the command must return a non-null int value.
        /// </summary>
        internal int GetLocalModelVersion()
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = dbSchemaAdapter.GetLocalModelVersionCommandText();
                        command.Transaction = CurrentTransaction;

                        return (int)command.ExecuteScalarWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Raised by the worker after each drained pass and when it stops on the end flag, always
        /// with null EventArgs. In background mode the handlers therefore run on the worker thread.
        /// </summary>
        internal void OnBlobGarbageCleanupFinished(EventArgs e)
        {
            if (BlobGarbageCleanupFinished != null)
            {
                BlobGarbageCleanupFinished(this, e);
            }
        }

        /// <summary>
        /// Uses the same existence check that GetInstalledBatches starts with, and returns true
        /// only when that check returns exactly 1.
        /// </summary>
        internal bool SupportsOwnership()
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);

                        template.CheckInstallBatchTableInstalled(TenantSchema);

                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        return Convert.ToInt32(command.ExecuteScalarWithRetry(RetryStrategy), CultureInfo.InvariantCulture) == 1;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Runs one query per property and concatenates the column names in property order.
        /// </summary>
        internal IEnumerable<string> GetExistingLocalizedColumnsForProperties(IEnumerable<Culture> cultures, IEnumerable<ModelProperty> properties)
        {
            var lst = new List<string>();

            foreach (var property in properties)
            {
                lst.AddRange(GetExistingLocalizedColumnsForProperty(cultures, property));
            }

            return lst;
        }

        /// <summary>
        /// Lists the localized column names that already exist for one property, reading the first
        /// column of each row as a string.
        /// </summary>
        internal IEnumerable<string> GetExistingLocalizedColumnsForProperty(IEnumerable<Culture> cultures, ModelProperty property)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                var outputList = new List<string>();

                try
                {
                    using (var command = connection.CreateCommand())
                    {

                        var template = new SchemaTemplates(DbDataAdapter.Dialect);

                        template.GetExistingLocalizedColumnsByProperty(TenantSchema, property);

                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        using (var reader = ExecuteReaderProxyWithRetry(command, RetryStrategy))
                        {
                            while (reader.Read())
                            {
                                var tempValue = reader.GetString(0);

                                if (!Convert.IsDBNull(tempValue))
                                {
                                    outputList.Add(tempValue);
                                }
                            }
                        }

                        return outputList;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Pairs every property with its answer, one query per property, keeping the input order.
        /// </summary>
        internal List<KeyValuePair<TextProperty, bool>> HaveColumnsBeenLocalized(IEnumerable<Culture> cultures, IEnumerable<TextProperty> properties)
        {
            var lst = new List<KeyValuePair<TextProperty, bool>>();

            foreach (var property in properties)
            {
                lst.Add(HasColumnBeenLocalized(cultures, property));
            }

            return lst;
        }

        /// <summary>
        /// Converts the scalar from the HasColumnBeenLocalized template to bool and pairs it with
        /// the property.
        /// </summary>
        internal KeyValuePair<TextProperty, bool> HasColumnBeenLocalized(IEnumerable<Culture> cultures, TextProperty property)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
                        var template = new SchemaTemplates(DbDataAdapter.Dialect);

                        template.HasColumnBeenLocalized(TenantSchema, property);

                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        return new KeyValuePair<TextProperty, bool>(property, Convert.ToBoolean(command.ExecuteScalarWithRetry(RetryStrategy)));
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Saves an object and stamps the returned version on it, also setting CreationVersion on
        /// the first save. For entities with binary blob properties, the transaction is marked as
        /// having written blobs and the blob content is stored first. The resulting id map goes to
        /// the command builder, and forceAddingUnreadBlobsToGarbageCollection is passed through to
        /// the storage.
        /// </summary>
        internal void SaveObject(EntityObject obj, bool forceAddingUnreadBlobsToGarbageCollection, Model model = null)
        {
            IDictionary<string, BlobIdProcessing> blobGuids = null;

            if (obj.Entity.BinaryBlobProperties.Count() > 0)
            {
                blobWriteAccessInCurrentTransaction = true;

                if (BlobStorage != null)
                {
                    blobGuids = BlobStorage.SaveObject(obj, forceAddingUnreadBlobsToGarbageCollection);
                }
            }

            // Content sync is requested unless the entity syncs ModelOnly or None.
            var version = ExecuteDatabaseOperation((conn, ver) => dbDataAdapter.GetCommandFromObject(conn, obj, ver, blobGuids, model), obj.Entity.SyncBehavior != SyncContent.ModelOnly && obj.Entity.SyncBehavior != SyncContent.None);
            obj.LastUpdateVersion = version;

            if (obj.CreationVersion == 0)
            {
                obj.CreationVersion = version;
            }
        }

        /// <summary>
        /// Returns the same HashSet instance the client uses, so changes made to it also change
        /// what HasBatchInstalled answers.
        /// </summary>
        internal HashSet<Guid> InstalledBatchesCache
        {
            get { return installedBatches; }
        }

        /// <summary>
        /// While installedBatches is still null, as during the installation step in Create, every
        /// batch counts as installed.
        /// </summary>
        internal bool HasBatchInstalled(Guid batchUuid)
        {
            if (installedBatches == null)
            {
                return true;
            }

            return installedBatches.Contains(batchUuid);
        }

        /// <summary>
        /// Set the thread culture based on the SetCurrentUserCulture method.
        /// </summary>
        protected internal void SetThreadCulture()
        {
            // Does nothing while CurrentUserCulture is null, leaving the thread's cultures
            // untouched.
            if (CurrentUserCulture != null)
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = CurrentUserCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = CurrentUserCulture;
            }
        }

        /// <summary>
        /// Lazily creates and opens the single shared connection, and returns the same instance
        /// until ReleaseConnection disposes it. Callers hold dbConnectionLockObject, since the
        /// field has no other synchronization. On failure the error is logged, the connection is
        /// released and the exception is rethrown.
        /// </summary>
        protected internal virtual DbConnection GetConnection()
        {
            if (databaseConnection == null)
            {
                try
                {
                    databaseConnection = dbFactory.CreateConnection();
                    databaseConnection.ConnectionString = dbConnectionString;
                    databaseConnection.OpenWithRetry(RetryStrategy);
                }
                catch (Exception exc)
                {
                    Logger.Write(LogLevel.Error, "GetConnection: {0}\r\n{1}", exc.Message, exc.StackTrace);
                    databaseConnection?.Dispose();
                    databaseConnection = null;
                    throw;
                }
            }

            return databaseConnection;
        }

        /// <summary>
        /// Creates a separate connection that is not stored in the shared field; the caller owns it
        /// and must dispose it. A connection that fails to open is disposed before the exception
        /// propagates.
        /// </summary>
        protected internal DbConnection CreateAndOpenConnection()
        {
            DbConnection conn = null;

            try
            {
                conn = dbFactory.CreateConnection();
                conn.ConnectionString = dbConnectionString;
                conn.OpenWithRetry(RetryStrategy);

                return conn;
            }
            catch
            {
                if (conn != null)
                {
                    conn.Dispose();
                }
                throw;
            }
        }

        /// <summary>
        /// Disposes the shared connection only in CloseAndReopen mode or when forced, and never
        /// while TransactionCount is above 0, because the open transaction belongs to that
        /// connection. For example, after BeginTransaction the count is 1, so every
        /// ReleaseConnection call inside the transaction keeps the connection alive.
        /// </summary>
        protected internal void ReleaseConnection(bool forceClose = false)
        {
            if ((DatabaseConnectionMode == DatabaseConnectionMode.CloseAndReopen) | forceClose)
            {
                if (databaseConnection != null)
                {
                    if (TransactionCount == 0)
                    {
                        databaseConnection.Dispose();
                        databaseConnection = null;
                    }
                }
            }
        }

        /// <summary>
        /// Turns on MultipleActiveResultSets, so several commands or readers can be active at once
        /// on the one shared connection. The constructor calls this method, so an override runs
        /// before the subclass constructor body.
        /// </summary>
        protected virtual string GetConnectionString(DbClientSettings settings)
        {
            var builder = new SqlConnectionStringBuilder(settings.ConnectionString);
            builder.MultipleActiveResultSets = true;

            return builder.ToString();
        }

        /// <summary>
        /// Creates a fresh provider data adapter on each call; Select and SelectAsync only set its
        /// SelectCommand.
        /// </summary>
        protected System.Data.Common.DbDataAdapter GetDataAdapter()
        {
            return dbFactory.CreateDataAdapter();
        }

        /// <summary>
        /// Reuses the given command for each piece split by GoSplitRegex and replaces only its
        /// text, so its transaction and parameters carry over. Empty or blank pieces are skipped,
        /// and a null command or empty text does nothing.
        /// </summary>
        protected void SplitAndExecuteCommandsInTransaction(DbCommand command)
        {
            if (command != null && command.CommandText != null && command.CommandText.Length > 0)
            {
                foreach (var cmd in GoSplitRegex.Split(command.CommandText).Where(c => !string.IsNullOrEmpty(c.Trim())))
                {
                    command.CommandText = cmd;
                    command.ExecuteNonQueryWithRetry(RetryStrategy);
                }
            }
        }

        /// <summary>
        /// Only the outermost call begins a database transaction; nested calls just raise
        /// TransactionCount. For example, Begin, Begin, Commit, Commit opens and commits exactly
        /// one transaction. The count rises only after BeginTransaction succeeds, so the
        /// ReleaseConnection in finally closes the connection when beginning fails and keeps it
        /// once a transaction is open.
        /// </summary>
        protected void BeginTransactionInternal()
        {
            LogTransactionInformation(true);

            if (TransactionCount == 0)
            {
                var dbConnection = GetConnection();
                try
                {
                    currentTransaction = RetryStrategy.Execute(() => dbConnection.BeginTransaction(), () => "DbClient.BeginTransactionInternal", () => "DbClient.BeginTransactionInternal");
                    TransactionCount++;
                }
                finally
                {
                    ReleaseConnection();
                }
            }
            else
            {
                TransactionCount++;
            }
        }

        /// <summary>
        /// Returns false and logs the caller's stack when no transaction is open. Inner levels only
        /// decrement the count. At count 1 the transaction is committed and disposed, blob cleanup
        /// is triggered if blobs were written, and the blob flag is reset before the count reaches
        /// 0 and the connection may be released.
        /// </summary>
        protected bool TryCommitTransactionInternal()
        {
            LogTransactionInformation(false);

            if (TransactionCount == 0)
            {
                Logger.Write(LogLevel.Warning, () => { var stackTrace = new StackTrace(true); return string.Format("Trying to commit non-existing transaction at:\r\n{0}", stackTrace.ToString()); });
                return false;
            }

            if (TransactionCount == 1)
            {
                RetryStrategy.Execute(() => currentTransaction.Commit(), () => "DbClient.TryCommitTransactionInternal", () => "DbClient.TryCommitTransactionInternal");

                currentTransaction.Dispose();
                currentTransaction = null;

                // Triggered only after the commit, because the worker reads garbage rows through
                // connections of its own rather than inside this transaction.
                InitiateBlobCleanup();

                blobWriteAccessInCurrentTransaction = false;
            }

            TransactionCount--;
            ReleaseConnection();

            return true;
        }

        /// <summary>
        /// When the exception has an inner exception, only that inner exception is examined. Only
        /// SqlException numbers 3728 and 4917 count as ignorable.
        /// </summary>
        protected virtual bool IgnoreExceptionDuringCyclicConstraintHandling(Exception e)
        {
            var sqlEx = e as SqlException;
            if (e.InnerException != null)
            {
                sqlEx = e.InnerException as SqlException;
            }

            if (sqlEx != null && sqlEx.Number == 3728 || // Cannot DROP CONSTRAINT '{constraint_name}'. It does not exist or you do not have permission.
                sqlEx != null && sqlEx.Number == 4917)   // DBCC CHECKCONSTRAINTS PERFORM_INPUT; Unable to DISABLE CONSTRAINT '{constraint_name}'. The constraint or {table_name} does not exist in this database.
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Mirrors TryCommitTransactionInternal. If the rollback itself fails, the transaction is
        /// disposed, the count drops and the connection is force-closed, so the next GetConnection
        /// opens a fresh one. That path returns true and skips blob cleanup.
        /// </summary>
        protected bool TryRollbackTransactionInternal()
        {
            LogTransactionInformation(false);

            if (TransactionCount == 0)
            {
                Logger.Write(LogLevel.Warning, () => { var stackTrace = new StackTrace(true); return string.Format("Trying to roll back non-existing transaction at:\r\n{0}", stackTrace.ToString()); });
                return false;
            }

            if (TransactionCount == 1)
            {
                try
                {
                    RetryStrategy.Execute(() => currentTransaction.Rollback(), () => "DbClient.TryRollbackTransactionInternal", () => "DbClient.TryRollbackTransactionInternal");
                }
                catch (Exception exc)
                {
                    Logger.Write(LogLevel.Warning, "Error during Rollback, disposing connection/transaction: {0}\r\n{1}", exc.Message, exc.StackTrace);

                    var trans = currentTransaction;
                    if (trans != null)
                    {
                        try
                        {
                            trans.Dispose();
                        }
                        catch (Exception transExc)
                        {
                            Logger.Write(LogLevel.Warning, "Could not dispose transaction: {0}\r\n{1}", transExc.Message, transExc.StackTrace);
                        }

                        currentTransaction = null;
                    }

                    TransactionCount--;
                    ReleaseConnection(true);

                    return true;
                }

                currentTransaction.Dispose();
                currentTransaction = null;

                // Blob cleanup is also triggered after a normal rollback when blobs were written
                // during the transaction.
                InitiateBlobCleanup();

                blobWriteAccessInCurrentTransaction = false;
            }

            TransactionCount--;
            ReleaseConnection();

            return true;
        }

        #region Private Methods

        /// <summary>
        /// Matches the word go in any case only when whitespace surrounds it, such as a GO line
        /// between line breaks. The letters "go" inside a word such as category do not match.
        /// </summary>
        private static readonly Regex GoSplitRegex = new Regex(@"\sgo\s", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        /// <summary>
        /// Guards the shared connection, the current transaction and TransactionCount. The public
        /// entry points and most internal methods take it before calling GetConnection.
        /// </summary>
        private object dbConnectionLockObject = new object();

        /// <summary>
        /// Maps one row of the tenant version query by position. Column 0 holds an 8-byte version
        /// converted by ByteArrayToUnsignedLong and left at its default when null. Column 1 is the
        /// replica id and must not be null. Columns 2 and 3 hold the optional server replica id and
        /// the maximum period without sync.
        /// </summary>
        private static TenantDatabaseVersion MapTenantDatabaseVersion(DbDataReader reader)
        {
            var instance = new TenantDatabaseVersion();
            var tempArray = new byte[8];
            if (!Convert.IsDBNull(reader[0]))
            {
                reader.GetBytes(0, 0, tempArray, 0, 8);
                instance.CurrentVersion = DbAdapter.ByteArrayToUnsignedLong(tempArray);
            }
            instance.ReplicaId = (Guid)reader[1];
            if (!Convert.IsDBNull(reader[2]))
            {
                instance.ServerReplicaId = new Guid?((Guid)reader[2]);
            }
            else
            {
                instance.ServerReplicaId = null;
            }

            if (!Convert.IsDBNull(reader[3]))
            {
                instance.MaxPeriodWithoutSync = new int?(Convert.ToInt32(reader[3]));
            }
            else
            {
                instance.MaxPeriodWithoutSync = null;
            }

            return instance;
        }

        /// <summary>
        /// Looks up one sync client for a device: the active one, or with deprecated set, the
        /// deprecated one for the given replica. Only the first row is read, and no row returns
        /// null. Guid columns are parsed from their string form, and null columns leave the
        /// property at its default.
        /// </summary>
        private SyncClient GetSyncClient(Guid clientReplicaId, Guid deviceId, bool deprecated)
        {
            SyncClient instance = null;
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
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
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var deviceParameter = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParameter.ParameterName = "@device";
                        deviceParameter.Value = deviceId;
                        command.Parameters.Add(deviceParameter);

                        // The replica id is bound only for deprecated lookups; @deprecated is
                        // always bound.
                        if (deprecated)
                        {
                            var clientReplicaIdParameter = dbDataAdapter.CreateParameter(command, typeof(Guid));
                            clientReplicaIdParameter.ParameterName = "@clientReplicaId";
                            clientReplicaIdParameter.Value = clientReplicaId;
                            command.Parameters.Add(clientReplicaIdParameter);
                        }

                        var deprecatedParameter = dbDataAdapter.CreateParameter(command, typeof(bool));
                        deprecatedParameter.ParameterName = "@deprecated";
                        deprecatedParameter.Value = deprecated;
                        command.Parameters.Add(deprecatedParameter);

                        using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                instance = new SyncClient();

                                if (!Convert.IsDBNull(reader["SYS_ClientReplicaId"]))
                                {
                                    instance.ClientReplicaId = new Guid(reader["SYS_ClientReplicaId"].ToString());
                                }

                                if (!Convert.IsDBNull(reader["SYS_Device"]))
                                {
                                    instance.DeviceId = new Guid(reader["SYS_Device"].ToString());
                                }

                                if (!Convert.IsDBNull(reader["SYS_InitialSync"]))
                                {
                                    instance.InitialSync = Convert.ToDateTime(reader["SYS_InitialSync"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_LastSuccessfulSync"]))
                                {
                                    instance.LastSuccessfulSync = Convert.ToDateTime(reader["SYS_LastSuccessfulSync"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_IsDeprecated"]))
                                {
                                    instance.IsDeprecated = Convert.ToBoolean(reader["SYS_IsDeprecated"]);
                                }

                                if (!Convert.IsDBNull(reader["SYS_ClientVersion"]))
                                {
                                    instance.ClientVersion = Convert.ToString(reader["SYS_ClientVersion"]);
                                }
                            }
                        }

                        return instance;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Saves the given data object into the underlying data store. Inserts a new
        /// row if object is new, updates an existing one otherwise.
        /// </summary>
        /// <param name="obj">The object to save.</param>
        private void SaveObject(EntityObject obj)
        {
            SaveObject(obj, false);
        }

        /// <summary>
        /// Runs only once. The disposing branch rolls back any open transaction, stops the blob
        /// worker and disposes the shared connection, in that order. Rollback errors are swallowed.
        /// One RollbackTransaction call undoes one nesting level, and any transaction object still
        /// left is disposed in finally.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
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
                            // ignored
                        }
                        finally
                        {
                            if (currentTransaction != null)
                            {
                                currentTransaction.Dispose();
                            }
                        }
                    }

                    // The end flag is set before the signal, so the worker wakes from WaitOne,
                    // sees the flag and returns; Join waits for that return.
                    if (blobGarbageCleanupWorkerThread != null)
                    {
                        blobGarbageCleanupWorkerEndFlag = true;
                        blobGarbageSignalEvent.Set();
                        blobGarbageCleanupWorkerThread.Join();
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
        /// Does nothing unless cleanup is enabled and blobs were written in the transaction. The
        /// first call starts one background worker thread at below-normal priority. Later calls
        /// only set the AutoResetEvent, so several signals during a running pass collapse into one
        /// further pass.
        /// </summary>
        private void InitiateBlobCleanup()
        {
            if (CleanupBlobGarbageCollection)
            {
                if (blobWriteAccessInCurrentTransaction)
                {
                    lock (blobGarbageCleanupWorkerThreadLockObject)
                    {
                        if (blobGarbageCleanupWorkerThread == null)
                        {
                            blobGarbageCleanupWorkerThread = new Thread(() =>
                            {
                                BlobGarbageCleanupWorker(true);
                            });
                            blobGarbageCleanupWorkerThread.Priority = ThreadPriority.BelowNormal;
                            blobGarbageCleanupWorkerThread.IsBackground = true;
                            blobGarbageCleanupWorkerThread.Start();
                        }
                    }

                    blobGarbageSignalEvent.Set();
                }
            }
        }

        /// <summary>
        /// Deletes orphaned blobs in batches. It reads garbage rows on a fresh connection, deletes
        /// each blob from BlobStorage, then removes the rows through DeleteBlobGarbage on another
        /// fresh connection, and repeats while a batch returns rows. Its own connections keep it
        /// off the shared connection and its lock. In background mode it waits for the signal
        /// before each pass and checks the end flag between steps.
        /// </summary>
        private void BlobGarbageCleanupWorker(bool runsInBackground)
        {
            // Subclasses turn cleanup off entirely by overriding SkipBlobGarbageCollection.
            if (SkipBlobGarbageCollection)
            {
                Logger.Write(LogLevel.Info, "Skipping blob garbage collection.");
                return;
            }

            var blobGarbageRows = new List<BlobGarbageRow>();

            try
            {
                do
                {
                    if (runsInBackground)
                    {
                        blobGarbageSignalEvent.WaitOne();
                    }

                    var moreEntriesAvailable = false;

                    do
                    {
                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }

                        blobGarbageRows.Clear();

                        var queryText = DbDataAdapter.GetGarbageBlobCommandText();

                        var connection = dbFactory.CreateConnection();
                        connection.ConnectionString = dbConnectionString;
                        connection.OpenWithRetry(RetryStrategy);

                        try
                        {
                            var command = connection.CreateCommand();

                            command.CommandText = queryText;
                            command.CommandType = CommandType.Text;

                            if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                            {
                                OnBlobGarbageCleanupFinished(null);
                                return;
                            }

                            using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
                            {
                                var elementIdIndex = reader.GetOrdinal("SYS_ElementUuid");
                                var propertyIdIndex = reader.GetOrdinal("SYS_PropertyUuid");
                                var blobIdIndex = reader.GetOrdinal("SYS_BlobGarbageUuid");

                                while (reader.Read())
                                {
                                    if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                                    {
                                        OnBlobGarbageCleanupFinished(null);
                                        return;
                                    }

                                    blobGarbageRows.Add(new BlobGarbageRow { ElementUuid = (Guid)reader[elementIdIndex], PropertyUuid = (Guid)reader[propertyIdIndex], BlobUuid = (Guid)reader[blobIdIndex] });
                                }
                            }
                        }
                        finally
                        {
                            connection.Close();
                            connection.Dispose();
                        }

                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }

                        // An empty batch ends the inner loop. A non-empty batch deletes the blobs
                        // before their rows, so the rows stay recorded when a blob delete throws.
                        if (blobGarbageRows.Count > 0)
                        {
                            moreEntriesAvailable = true;
                            foreach (var blobGarbageRow in blobGarbageRows)
                            {
                                BlobStorage.DeleteBlob(blobGarbageRow.BlobUuid, blobGarbageRow.ElementUuid, blobGarbageRow.PropertyUuid);
                            }

                            if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                            {
                                OnBlobGarbageCleanupFinished(null);
                                return;
                            }

                            connection = dbFactory.CreateConnection();
                            connection.ConnectionString = dbConnectionString;
                            connection.OpenWithRetry(RetryStrategy);

                            try
                            {
                                DeleteBlobGarbage(connection, blobGarbageRows);
                            }
                            finally
                            {
                                connection.Close();
                                connection.Dispose();
                            }
                        }
                        else
                        {
                            moreEntriesAvailable = false;
                        }

                        if (blobGarbageCleanupWorkerEndFlag && runsInBackground)
                        {
                            OnBlobGarbageCleanupFinished(null);
                            return;
                        }
                    }
                    while (moreEntriesAvailable);

                    OnBlobGarbageCleanupFinished(null);
                }
                while (runsInBackground);
            }
            catch (Exception)
            {
                // In background mode the exception is swallowed and the method returns, which ends
                // the worker thread.
                if (!runsInBackground)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Pushes rows to the observer. The column mapping is built once from the first row, then
        /// each row is deserialized, its in-memory members are evaluated and it is passed to
        /// OnNext. The id column is ObjectUuid when the select needs a new id, otherwise the entity
        /// name plus Uuid, such as ProjectUuid. An empty result pushes nothing, and the caller
        /// signals completion.
        /// </summary>
        private void StreamFromDatabase(bool isSyncMode, SelectSettings settings, IObserver<EntityObject> observer, AstStatement resultTree, SelectCache cache, DbCommand cmd)
        {
            using (var reader = ExecuteReaderProxyWithRetry(cmd, RetryStrategy))
            {
                if (reader.Read())
                {
                    var tableMapping = BuildTableMapping(reader, resultTree.FromClause.AliasForQuery, resultTree, resultTree.FromClause.IncludedRelations, resultTree.SelectClause.ResultModelEntity, resultTree.SelectClause.NeedsNewId ? "ObjectUuid" : resultTree.SelectClause.ResultModelEntity.Name + "Uuid", true);
                    var deserializationHelper = new QueryResultDeserialization(BlobStorage, settings.BlobHandling, blobEncryptionKey, settings, cache, isSyncMode, resultTree.SelectClause.ReadVersionInfoOnly);
                    do
                    {
                        var variableSelectList = resultTree.SelectClause.VariableSelectList;
                        var deserializedObject = deserializationHelper.DeserializeRow(tableMapping, reader, resultTree.SelectClause, variableSelectList);

                        // In-memory members are computed from the already deserialized object, so
                        // they can use any value loaded from the row.
                        foreach (var entrMemberNameAndLamba in resultTree.SelectClause.InMemoryEvaluatedMembers)
                        {
                            deserializedObject.SetMember(entrMemberNameAndLamba.Key, entrMemberNameAndLamba.Value.Function(deserializedObject));
                        }

                        observer.OnNext(deserializedObject);
                    }
                    while (reader.Read());
                }
            }

            FinishCommand(cmd);
        }

        /// <summary>
        /// Gets all foreign key constraints in the current database instance. This
        /// method is cached for 5 minutes to avoid multiple performance-costing calls.
        /// </summary>
        /// <returns>The list of foregein key constraint names.</returns>
        private IEnumerable<string> ForeignKeyConstraintNames
        {
            // Refetches on first use or when the last fetch is more than five minutes old. For
            // example, after a fetch at minute 0, a read at minute 4 returns the cached list and a
            // read at minute 6 queries again.
            get
            {
                if (foreignKeyConstraintNames == null || DateTime.UtcNow.AddMinutes(-5) > lastForeignKeyConstraintNamesFetchDate)
                {
                    foreignKeyConstraintNames = GetForeignKeyConstraints();
                    lastForeignKeyConstraintNamesFetchDate = DateTime.UtcNow;
                }

                return foreignKeyConstraintNames;
            }
        }

        /// <summary>
        /// Maps each entity name to its last update version. Null or empty input returns null
        /// rather than an empty map. Rows with a null name or version are skipped, and a repeated
        /// entity name makes Dictionary.Add throw.
        /// </summary>
        public IDictionary<string, UInt64> GetLastUpdateVersionsOfEntities(string[] entities)
        {
            if (entities == null || entities.Length == 0)
            {
                return null;
            }
            lock (DbConnectionLockObject)
            {
                var conn = GetConnection();

                try
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = dbDataAdapter.GetLastUpdateVersionsOfEntitiesText(entities);
                        cmd.Transaction = CurrentTransaction;

                        using (var reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            var result = new Dictionary<string, UInt64>();
                            while (reader.Read())
                            {
                                if (!Convert.IsDBNull(reader["EntityName"]) && !Convert.IsDBNull(reader["LastUpdateVersion"]))
                                {
                                    var entityName = (string)reader["EntityName"];
                                    var lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);

                                    result.Add(entityName, lastUpdateVersion);
                                }
                            }
                            return result;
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
        /// Gets the current version of the last sync depending on the model.
        /// </summary>
        /// <returns>The version number of the last sync.</returns>
        internal UInt64 GetCurrentVersion()
        {
            var maxVersion = (ulong)0;

            lock (dbConnectionLockObject)
            {
                var conn = GetConnection();

                try
                {
                    BeginTransactionInternal();

                    try
                    {
                        // The connection overload returns the stored version plus one, read within
                        // the nesting level opened above.
                        maxVersion = GetCurrentVersion(conn, CurrentTransaction);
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

            return maxVersion;
        }

        /// <summary>
        /// Gets the highest (newest) successful sync date of all registered clients.
        /// </summary>
        /// <returns>The date of the last sync.</returns>
        /// <remarks>
        /// This method is provisioned for use by GarbageCollector only and will
        /// be deprecated in a near future. This implementation MUST be changed to 
        /// lowest sync date of all devices that are in (forseeable) use.
        /// </remarks>
        internal DateTime? GetLastSuccessfulSyncDateOverAllClients()
        {
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.GetLatestSuccessfulSyncDateOverAllClients(TenantSchema);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var value = command.ExecuteScalarWithRetry(RetryStrategy);

                        // With no client rows the query yields DBNull, which is returned as null.
                        if (value == DBNull.Value)
                        {
                            return null;
                        }

                        return Convert.ToDateTime(value);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Refuses to attach when the device already has an active client. Otherwise it inserts a
        /// client row with both the initial and the last successful sync set to the current UTC
        /// time, detached set to false and the executing assembly's version. The active-client
        /// check takes the same lock again, which Monitor reentrancy allows.
        /// </summary>
        internal void RegisterClient(Guid clientReplicaId, Guid deviceId, DateTime syncAttemptStarted)
        {
            lock (dbConnectionLockObject)
            {
                try
                {
                    var activeClient = GetActiveSyncClient(deviceId);
                    if (activeClient != null)
                    {
                        var message = $"A client with the replica id {clientReplicaId} and the device id {deviceId} is already attatched.\n" +
                            "If you want to use the replica-/deviceid combination, perform a detach first.";

                        Logger.Write(LogLevel.Info, message);
                        throw new InvalidOperationException(message);
                    }

                    // GetConnection is called only after the check, because the check has already
                    // released the connection in CloseAndReopen mode.
                    using (var cmd = GetConnection().CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.AttachClient(TenantSchema);
                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        var clientReplicaIdParameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        clientReplicaIdParameter.ParameterName = "@clientReplicaId";
                        clientReplicaIdParameter.Value = clientReplicaId;
                        cmd.Parameters.Add(clientReplicaIdParameter);

                        var deviceParameter = dbDataAdapter.CreateParameter(cmd, typeof(Guid));
                        deviceParameter.ParameterName = "@device";
                        deviceParameter.Value = deviceId;
                        cmd.Parameters.Add(deviceParameter);

                        var initialSyncParameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        initialSyncParameter.ParameterName = "@initialSync";
                        initialSyncParameter.Value = DateTime.UtcNow;
                        cmd.Parameters.Add(initialSyncParameter);

                        var syncAttemptParameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        syncAttemptParameter.ParameterName = "@syncAttempt";
                        syncAttemptParameter.Value = syncAttemptStarted;
                        cmd.Parameters.Add(syncAttemptParameter);

                        var lastSuccessfulSyncParameter = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        lastSuccessfulSyncParameter.ParameterName = "@lastSuccessfulSync";
                        var utcDbTime = DateTime.UtcNow;
                        lastSuccessfulSyncParameter.Value = utcDbTime;
                        cmd.Parameters.Add(lastSuccessfulSyncParameter);

                        var detachedParameter = dbDataAdapter.CreateParameter(cmd, typeof(bool));
                        detachedParameter.ParameterName = "@detached";
                        detachedParameter.Value = false;
                        cmd.Parameters.Add(detachedParameter);

                        var clientVersionParameter = dbDataAdapter.CreateParameter(cmd, typeof(string));
                        clientVersionParameter.ParameterName = "@clientVersion";
                        clientVersionParameter.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        cmd.Parameters.Add(clientVersionParameter);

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
        /// Stamps the client row, identified by replica and device, with the current UTC time and
        /// the executing assembly's version.
        /// </summary>
        internal void UpdateLastSyncAttempt(Guid clientReplicaId, Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.UpdateSyncClientLastSyncAttempt(TenantSchema);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var clientReplicaIdParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        clientReplicaIdParam.ParameterName = "@clientReplicaId";
                        clientReplicaIdParam.Value = clientReplicaId;
                        command.Parameters.Add(clientReplicaIdParam);

                        var deviceParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParam.ParameterName = "@device";
                        deviceParam.Value = deviceId;
                        command.Parameters.Add(deviceParam);

                        var clientVersionParam = dbDataAdapter.CreateParameter(command, typeof(string));
                        clientVersionParam.ParameterName = "@clientVersion";
                        clientVersionParam.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        command.Parameters.Add(clientVersionParam);

                        var lastSyncParam = dbDataAdapter.CreateParameter(command, typeof(DateTime));
                        lastSyncParam.ParameterName = "@lastSuccessfulSync";
                        var utcDbTime = DateTime.UtcNow;
                        lastSyncParam.Value = utcDbTime;
                        command.Parameters.Add(lastSyncParam);

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Works like UpdateLastSyncAttempt but binds no client version.
        /// </summary>
        internal void UpdateLastSuccessfulUpload(Guid clientReplicaId, Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.UpdateSyncClientLastSuccessfulUpload(TenantSchema);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var clientReplicaIdParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        clientReplicaIdParam.ParameterName = "@clientReplicaId";
                        clientReplicaIdParam.Value = clientReplicaId;
                        command.Parameters.Add(clientReplicaIdParam);

                        var deviceParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParam.ParameterName = "@device";
                        deviceParam.Value = deviceId;
                        command.Parameters.Add(deviceParam);

                        var lastSyncParam = dbDataAdapter.CreateParameter(command, typeof(DateTime));
                        lastSyncParam.ParameterName = "@lastSuccessfulSync";
                        lastSyncParam.Value = DateTime.UtcNow;
                        command.Parameters.Add(lastSyncParam);

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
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
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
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
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var clientReplicaParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        clientReplicaParam.ParameterName = "@clientReplicaId";
                        clientReplicaParam.Value = clientReplicaId;
                        command.Parameters.Add(clientReplicaParam);

                        var deviceParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParam.ParameterName = "@device";
                        deviceParam.Value = deviceId;
                        command.Parameters.Add(deviceParam);

                        var successfulSyncParam = dbDataAdapter.CreateParameter(command, typeof(DateTime));
                        successfulSyncParam.ParameterName = "@lastSuccessfulSync";
                        successfulSyncParam.Value = DateTime.UtcNow;
                        successfulSyncParam.DbType = DbType.DateTime;
                        command.Parameters.Add(successfulSyncParam);

                        var syncAttemptParam = dbDataAdapter.CreateParameter(command, typeof(DateTime));
                        syncAttemptParam.ParameterName = "@syncAttempt";
                        syncAttemptParam.Value = syncAttemptStarted;
                        command.Parameters.Add(syncAttemptParam);

                        var clientVersionParam = dbDataAdapter.CreateParameter(command, typeof(string));
                        clientVersionParam.ParameterName = "@clientVersion";
                        clientVersionParam.Value = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                        command.Parameters.Add(clientVersionParam);

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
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
                var connection = GetConnection();

                try
                {
                    using (var cmd = connection.CreateCommand())
                    {
                        var template = new SqlGetUtcDateTemplate(DbDataAdapter.Dialect);
                        template.GetUtcDate();
                        cmd.CommandText = template.TransformText();
                        cmd.Transaction = CurrentTransaction;

                        var dateParam = dbDataAdapter.CreateParameter(cmd, typeof(DateTime));
                        dateParam.ParameterName = "@date";
                        dateParam.Value = DateTime.UtcNow;
                        dateParam.DbType = DbType.DateTime;
                        cmd.Parameters.Add(dateParam);
                        var obj = cmd.ExecuteScalarWithRetry(RetryStrategy);
                        if (obj != null)
                        {
                            return Convert.ToDateTime(obj);
                        }
                        return null;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Marks the device's client as deprecated through the DetachClient template; only the
        /// device id is bound, with no replica id.
        /// </summary>
        internal void DeprecateDevice(Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.DetachClient(TenantSchema);
                        var query = template.TransformText();


                        command.CommandText = query;
                        command.Transaction = CurrentTransaction;

                        var deviceParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParam.ParameterName = "@device";
                        deviceParam.Value = deviceId;
                        command.Parameters.Add(deviceParam);

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        internal SyncClient GetDeprecatedSyncClient(Guid clientReplicaId, Guid deviceId)
        {
            return GetSyncClient(clientReplicaId, deviceId, true);
        }

        /// <summary>
        /// Compares the gap between the last successful sync and the last attempt with the
        /// configured maximum, in days. For example, a success on day 1, an attempt on day 12 and a
        /// maximum of 10 give 11 &gt; 10, so the result is false; a gap of exactly 10 still passes.
        /// When no row is found, a warning is logged and the result is true.
        /// </summary>
        internal bool IsWithinMaxSyncPeriod(Guid deviceId)
        {
            lock (dbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var command = dbConnection.CreateCommand())
                    {
                        var template = new DataTemplates(DbDataAdapter.Dialect);
                        template.GetSyncPeriodInfo(TenantSchema);
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var deviceParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        deviceParam.ParameterName = "@device";
                        deviceParam.Value = deviceId;
                        command.Parameters.Add(deviceParam);

                        using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                var lastSuccessfulSync = reader.GetDateTime(0);
                                var lastSyncAttempt = reader.GetDateTime(1);
                                var maxSyncPeriod = reader.GetDecimal(2);

                                if ((lastSyncAttempt - lastSuccessfulSync).TotalDays > Convert.ToDouble(maxSyncPeriod))
                                {
                                    Logger.Write(LogLevel.Warning, "DbClient.IsWithinMaxSyncPeriod: {0} vs {1} ({2} days)", lastSuccessfulSync, lastSyncAttempt, maxSyncPeriod);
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
        /// Runs only for entities with cyclic relations and full persist behavior. Providers that
        /// support NOCHECK disable the constraints and the others drop them. Errors accepted by
        /// IgnoreExceptionDuringCyclicConstraintHandling are logged as warnings; all others are
        /// logged and rethrown.
        /// </summary>
        internal void DropCyclicRelationForeignKeyConstraints(ModelEntity modelEntity)
        {
            if (modelEntity.CyclicRelations.Length != 0 && modelEntity.IsFullPersistBehavior)
            {
                lock (dbConnectionLockObject)
                {
                    var dbConnection = GetConnection();

                    try
                    {
                        using (var command = dbConnection.CreateCommand())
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
                            command.CommandText = template.TransformText();
                            command.Transaction = CurrentTransaction;

                            SplitAndExecuteCommandsInTransaction(command);
                        }
                    }
                    catch (Exception exc)
                    {
                        if (IgnoreExceptionDuringCyclicConstraintHandling(exc))
                        {
                            Logger.Write(LogLevel.Warning, exc, "DropCyclicRelationForeignKeyConstraints");
                        }
                        else
                        {
                            Logger.Write(LogLevel.Error, exc, "DropCyclicRelationForeignKeyConstraints");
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
        /// Restores constraints after DropCyclicRelationForeignKeyConstraints. With NOCHECK
        /// support, only cyclic relations are re-enabled. Otherwise the set is cyclic relations
        /// plus any relation whose constraint name is missing; for example, relation Customer of
        /// entity Project needs FK_Project_Customer.
        /// </summary>
        internal void CreateCyclicRelationForeignKeyConstraints(ModelEntity modelEntity)
        {
            // ToArray forces the filter here, so the cached constraint list is read, and refreshed
            // if stale, before dbConnectionLockObject is taken below.
            var cyclicOrNewRelations = modelEntity.Relations
                .Where(r =>
                {
                    return SupportsNoCheckConstraint ? r.IsCyclicRelation
                        : r.IsCyclicRelation || ForeignKeyConstraintNames.Contains("FK_" + modelEntity.Name + "_" + r.Name) == false;
                })
                .ToArray();

            if (cyclicOrNewRelations.Length != 0 && modelEntity.IsFullPersistBehavior)
            {
                lock (dbConnectionLockObject)
                {
                    var dbConnection = GetConnection();

                    try
                    {
                        using (var command = dbConnection.CreateCommand())
                        {
                            var template = new SchemaTemplates(DbSchemaAdapter.Dialect);
                            if (SupportsNoCheckConstraint)
                            {
                                template.EnableCyclicConstraints(modelEntity, TenantSchema);
                            }
                            else
                            {
                                template.CreateConstraints(modelEntity, cyclicOrNewRelations, TenantSchema);
                            }
                            command.CommandText = template.TransformText();
                            command.Transaction = CurrentTransaction;

                            SplitAndExecuteCommandsInTransaction(command);
                        }
                    }
                    catch (SqlException sqlExc)
                    {
                        // 2714 indicates a duplicate index, which can be discarded here
                        if (sqlExc.Number == 2714 || sqlExc.Number == 4917)
                        {
                            Logger.Write(LogLevel.Warning, sqlExc, "CreateCyclicRelationForeignKeyConstraints");
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (DbException exc)
                    {
                        // A SqlException rethrown from the block above is not caught again here.
                        // This block handles other DbExceptions and accepts only messages
                        // containing "constraint already exists", in any case.
                        if (exc.Message.ToLower().Contains("constraint already exists"))
                        {
                            // Duplicate constraint
                        }
                        else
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
        /// Reads the creation and last update versions of one live object, or returns null when no
        /// row is found.
        /// </summary>
        internal EntityObjectVersionInfo GetVersionInfo(ModelEntityBase modelEntity, Guid objectUuid)
        {
            lock (DbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandText = dbDataAdapter.GetGetVersionInfoText(modelEntity);
                        cmd.Transaction = CurrentTransaction;

                        var objectUuidParam = cmd.CreateParameter();
                        objectUuidParam.ParameterName = "@ObjectUuid";
                        objectUuidParam.DbType = DbType.Guid;
                        objectUuidParam.Value = objectUuid;
                        cmd.Parameters.Add(objectUuidParam);

                        using (var reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                var creationVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["CreationVersion"]);
                                var lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);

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
        /// Does the same for a dead object, identified by both the object uuid and the entity's
        /// element guid; returns null when no row is found.
        /// </summary>
        internal EntityObjectVersionInfo GetVersionInfoOfDead(ModelEntityBase modelEntity, Guid objectUuid)
        {
            lock (DbConnectionLockObject)
            {
                var dbConnection = GetConnection();

                try
                {
                    using (var cmd = dbConnection.CreateCommand())
                    {
                        cmd.CommandText = dbDataAdapter.GetGetVersionInfoOfDeadText();
                        cmd.Transaction = CurrentTransaction;

                        var objectUuidParam = cmd.CreateParameter();
                        objectUuidParam.ParameterName = "@ObjectUuid";
                        objectUuidParam.DbType = DbType.Guid;
                        objectUuidParam.Value = objectUuid;
                        cmd.Parameters.Add(objectUuidParam);

                        var modelElementUuidParam = cmd.CreateParameter();
                        modelElementUuidParam.ParameterName = "@ModelElementUuid";
                        modelElementUuidParam.DbType = DbType.Guid;
                        modelElementUuidParam.Value = modelEntity.ElementGuid;
                        cmd.Parameters.Add(modelElementUuidParam);

                        using (var reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            if (reader.Read())
                            {
                                var creationVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["CreationVersion"]);
                                var lastUpdateVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])reader["LastUpdateVersion"]);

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
        #endregion

        #region Fields

        private bool disposed;
        private DbProviderFactory dbFactory;
        private string dbConnectionString;
        /// <summary>
        /// The single shared connection; null whenever released and recreated on demand by
        /// GetConnection.
        /// </summary>
        private DbConnection databaseConnection;
        /// <summary>
        /// Set only by the outermost BeginTransactionInternal and cleared at the outermost commit
        /// or rollback.
        /// </summary>
        private DbTransaction currentTransaction;
        /// <summary>
        /// Set by ExecuteOperation and SaveObject, and read and reset at the outermost commit or
        /// rollback to decide whether blob cleanup runs.
        /// </summary>
        private bool blobWriteAccessInCurrentTransaction;
        private DbSchemaAdapter dbSchemaAdapter;
        private DbDataAdapter dbDataAdapter;
        private BlobStorage blobStorage;
        /// <summary>
        /// True only while DeserializeModel runs; it makes ExecuteOperation skip database writes.
        /// </summary>
        private bool objectInDeserializingMode;

        private Thread blobGarbageCleanupWorkerThread;
        private object blobGarbageCleanupWorkerThreadLockObject = new object();
        /// <summary>
        /// Starts unsignaled; each Set lets the background worker run one more pass.
        /// </summary>
        private AutoResetEvent blobGarbageSignalEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set by Dispose to make the background worker return at its next check.
        /// </summary>
        private bool blobGarbageCleanupWorkerEndFlag;

        /// <summary>
        /// Components that AddInstalledBatch skips and RemoveInstalledBatch refuses to remove.
        /// </summary>
        private Guid[] bootstrappingInstallationComponents = new[] { 
            new Guid("afd1562b-a55a-4be0-b82f-93dbf1da77d7"),  // SystemObjectsFeature
            new Guid("65c47852-eea9-4926-942d-dec052c80e4b"),  // SystemObjects
            new Guid("12F89B1C-0246-4EE3-90AA-346E7ED63EDB"),  // LocalizationFeature
            new Guid("1265BE1D-2A7F-4F95-8385-3AF10A8AE280") };// ObjectOwnershipFeature

        private string connectionName;
        private byte[] blobEncryptionKey;

        /// <summary>
        /// Null until Create fills it; HasBatchInstalled treats null as every batch being
        /// installed.
        /// </summary>
        private HashSet<Guid> installedBatches;
        private IEnumerable<string> foreignKeyConstraintNames;
        /// <summary>
        /// UTC time of the last constraint fetch; it is still null before the first fetch, when the
        /// null list forces a query anyway.
        /// </summary>
        private DateTime? lastForeignKeyConstraintNamesFetchDate;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of the connection/server.
		/// </summary>
		public string ConnectionName
		{
			// An explicitly set name wins. Otherwise the connection string's Server key is used,
			// then its Data Source key, and failing both an empty string. For example, Data
			// Source=C:\db\tc.sdf gives that path as the name.
			get
			{
				if (String.IsNullOrEmpty(connectionName))
				{
					if (!String.IsNullOrEmpty(ConnectionString))
					{
						var builder = new DbConnectionStringBuilder();
						builder.ConnectionString = ConnectionString;

						if (builder.ContainsKey("Server"))
						{
							return builder["Server"].ToString();
						}
						else if (builder.ContainsKey("Data Source"))
						{
							return builder["Data Source"].ToString();
						}
					}
				}
				else 
				{
					return connectionName;
				}

				return String.Empty;
			}
			set { connectionName = value; }
		}

        public byte[] BlobEncryptionKey
        {
            get { return blobEncryptionKey; }
            // Accepts only 32-byte keys or null, and null turns encryption off. The value is
            // pushed to whatever blob storage and data adapter exist at that moment, so a storage
            // created later must receive the key separately, as Create does.
            set
            {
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

		#endregion

		/// <summary>
		/// The base implementation returns this client's ConnectionString for any arguments;
		/// subclasses may override it.
		/// </summary>
		internal virtual string GetConnnectionString(string clientConnectionString, Guid userAccountId)
		{
			return ConnectionString;
		}

		public string TenantSchema { get; private set; }

        public string SandboxEnvironment { get; private set; }

		public DatabaseConnectionMode DatabaseConnectionMode { get; set; }

		/// <summary>
		/// Transaction nesting depth: 0 means none, and only the changes from 0 to 1 and from 1 to
		/// 0 reach the database.
		/// </summary>
		public int TransactionCount { get; private set; }

		public Guid UserAccountId { get; private set; }

		/// <summary>
		/// Applied to every connection open, command execution, begin, commit and rollback in this
		/// class.
		/// </summary>
		protected internal RetryStrategy RetryStrategy { get; protected set; }
		internal static Func<DbClientSettings, DbClient> CreateCeClient { get; set; } = SqlCompactDbClient.CreateInternal;

		/// <summary>
		/// Runs the main methods of the in-memory functions that validation queued on the statement's
		/// source contexts, side by side, then attaches their results to the statement in queue order.
		/// </summary>
		internal async Task RunInMemoryTasks(AstStatement astStatement)
		{
			var sourceContexts = astStatement.FindElements<AstSourceContext>().ToList();
			var queued = sourceContexts.SelectMany(s => s.InMemoryMainMethodTasks).ToList();
			sourceContexts.ForEach(s => s.InMemoryMainMethodTasks.Clear());

			foreach (var attachResult in await Task.WhenAll(queued.Select(task => Task.Run(task))))
			{
				attachResult();
			}
		}

		/// <summary>
		/// Executes the reader and wraps it in the provider's proxy, which reads decimals with their column scale.
		/// </summary>
		internal static DbDataReader ExecuteReaderProxyWithRetry(DbCommand command, RetryStrategy strategy)
		{
			var reader = command.ExecuteReaderWithRetry(strategy);
			var sqlReader = reader as SqlDataReader;
			if (sqlReader != null)
			{
				return new SqlDataReaderProxy(sqlReader);
			}

			var sqlCeReader = reader as System.Data.SqlServerCe.SqlCeDataReader;
			return sqlCeReader != null ? new SqlCeDataReaderProxy(sqlCeReader) : reader;
		}

		public delegate void BlobGarbageCleanupWorkerFinished(object sender, EventArgs e);
		public event BlobGarbageCleanupWorkerFinished BlobGarbageCleanupFinished;

		/// <summary>
		/// Stores the provider factory and adapters, and derives the connection string through the
		/// virtual GetConnectionString. Blob cleanup starts enabled, and TenantSchema feeds every
		/// template call.
		/// </summary>
		internal DbClient(DbClientSettings settings, DbProviderFactory factory, DbDataAdapter dbDataAdapter, bool requiresVersionParameter)
		{
			dbFactory = factory;
            dbConnectionString = GetConnectionString(settings);
            dbSchemaAdapter = new DbSchemaAdapter(dbDataAdapter, requiresVersionParameter);
			this.dbDataAdapter = dbDataAdapter;
			TenantSchema = settings.TenantSchema;
            SandboxEnvironment = settings.SandboxEnvironment;
			blobWriteAccessInCurrentTransaction = false;
			CleanupBlobGarbageCollection = true;
		}

		#region Abstract members

		internal abstract ModelDeserializer CreateModelDeserializer(DbConnection connection);

		/// <summary>
		/// Receives a command factory that takes the connection and a version, and returns the
		/// version written, which callers assign to LastUpdateVersion. SaveObject and DeleteObjects
		/// pass false for ModelOnly or None entities; ExecuteOperation always passes true.
		/// </summary>
		protected abstract ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool synContent);

		/// <summary>
		/// Called by the blob worker with a connection that the worker opened and disposes itself.
		/// </summary>
		protected abstract void DeleteBlobGarbage(DbConnection connection, IEnumerable<BlobGarbageRow> blobGarbageCollection);

		public abstract bool SupportsTableValuedParameters { get; }

		public abstract bool SupportsNoCheckConstraint { get; }

		internal abstract string StatisticsText { get; }

		internal abstract string StatisticsTextWithQueries { get; }

		protected abstract DbCommand FindOrCreateCommand(string sqlText, DbConnection connection);

		/// <summary>
		/// Select always passes its command here in finally, including null when
		/// FindOrCreateCommand failed, so an override must accept null.
		/// </summary>
		protected abstract void FinishCommand(DbCommand command);

		#endregion

		#region Internal and public properties

		internal BlobStorage BlobStorage
		{
			get { return blobStorage; }
			set { blobStorage = value; }
		}

		internal string ConnectionString
		{
			get { return dbConnectionString; }
		}

		internal DbProviderFactory DbFactory
		{
			get { return dbFactory; }
		}

		internal bool CleanupBlobGarbageCollection { get; set; }

		internal bool DumpFullQueryToLog { get; set; }

		internal DbDataAdapter DbDataAdapter
		{
			get { return dbDataAdapter; }
		}

		internal DbSchemaAdapter DbSchemaAdapter
		{
			get { return dbSchemaAdapter; }
		}

		internal CultureInfo CurrentUserCulture { get; set; }

		#endregion

		/// <summary>
		/// Disposes the object and releases all used resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region Transaction handling

		/// <summary>
		/// Takes the lock and opens one nesting level; each call must be paired with
		/// CommitTransaction or RollbackTransaction.
		/// </summary>
		public void BeginTransaction()
		{
			lock (dbConnectionLockObject)
			{
				BeginTransactionInternal();
			}
		}

		/// <summary>
		/// Throws InvalidOperationException when no transaction is open, in the case where
		/// TryCommitTransaction would return false.
		/// </summary>
		public void CommitTransaction()
		{
			if (!TryCommitTransaction())
			{
				throw new InvalidOperationException("No open transaction");
			}
		}

		public void RollbackTransaction()
		{
			if (!TryRollbackTransaction())
			{
				throw new InvalidOperationException("No open transaction");
			}
		}

		public bool TryCommitTransaction()
		{
			lock (dbConnectionLockObject)
			{
				return TryCommitTransactionInternal();
			}
		}

		public bool TryRollbackTransaction()
		{
			lock (dbConnectionLockObject)
			{
				return TryRollbackTransactionInternal();
			}
		}

		protected internal DbTransaction CurrentTransaction
		{
			get { return currentTransaction; }
		}

		#endregion

		/// <summary>
		/// When an override returns true, BlobGarbageCleanupWorker logs once and returns at once.
		/// </summary>
		protected virtual bool SkipBlobGarbageCollection
		{
			get { return false; }
		}

		protected object DbConnectionLockObject
		{
			get { return dbConnectionLockObject; }
		}

		/// <summary>
		/// Loads the same embedded installation group that Create uses and returns its components.
		/// </summary>
		internal static IEnumerable<InstallationComponent> GetSystemObjectsInstallationComponents()
		{
			using (var input = typeof(DbClient).Assembly.GetManifestResourceStream("DaldaVia.Data.Database.Install.InstallSystemObjects.xaml"))
			{
				var installationGroup = XamlServices.Load(input) as InstallationGroup;
				return installationGroup.Components;
			}
		}

		#region DB deserialization/synchronization

		/// <summary>
		/// Reads the tenant's version and replica settings. Without an outer connection it takes
		/// the lock, uses the shared connection and the current transaction, and releases the
		/// connection afterwards. With an outer connection it does none of these and binds no
		/// transaction. Every error is logged and swallowed, so callers get null both when no row
		/// exists and when the query failed.
		/// </summary>
		internal TenantDatabaseVersion GetSyncConfig(DbConnection outerConnection = null)
		{
			TenantDatabaseVersion instance = null;

			if (outerConnection == null)
			{
				// Monitor.Enter and Monitor.Exit replace a lock statement so that locking can
				// depend on whether a connection was passed in.
				Monitor.Enter(dbConnectionLockObject);
			}

			try
			{
				var connectionToUse = outerConnection != null ? outerConnection : GetConnection();

				try
				{
					using (var command = connectionToUse.CreateCommand())
					{


						var template = new DataTemplates(DbDataAdapter.Dialect);
						template.TenantDatabaseVersion(TenantSchema);
						command.CommandText = template.TransformText();
						command.Transaction = outerConnection != null ? null : CurrentTransaction;

						using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
						{
							if (reader.Read())
							{
								instance = MapTenantDatabaseVersion(reader);
							}

							reader.Close();
						}
					}
				}
				catch (Exception exc)
				{
					Logger.Write(LogLevel.Error, "GetSyncConfig: {0}\r\n{1}", exc.Message, exc.StackTrace);
				}
				finally
				{
					if (outerConnection == null)
					{
						ReleaseConnection();
					}
				}
			}
			catch (Exception exc)
			{
				Logger.Write(LogLevel.Error, "GetSyncConfig: {0}\r\n{1}", exc.Message, exc.StackTrace);
			}
			finally
			{
				if (outerConnection == null)
				{
					Monitor.Exit(dbConnectionLockObject);
				}
			}

			return instance;
		}

		/// <summary>
		/// Variant for use inside a caller's transaction: it binds the given transaction explicitly
		/// and lets exceptions propagate instead of logging them.
		/// </summary>
		private TenantDatabaseVersion GetSyncConfig(DbConnection outerConnection, DbTransaction outerTransaction)
		{
			TenantDatabaseVersion instance = null;

			if (outerConnection == null)
			{
				Monitor.Enter(dbConnectionLockObject);
			}

			try
			{
				var connectionToUse = outerConnection ?? GetConnection();

				try
				{
					using (var command = connectionToUse.CreateCommand())
					{
						var template = new DataTemplates(DbDataAdapter.Dialect);
						template.TenantDatabaseVersion(TenantSchema);
						command.CommandText = template.TransformText();
						command.Transaction = outerTransaction;

						using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
						{
							if (reader.Read())
							{
								instance = MapTenantDatabaseVersion(reader);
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

			return instance;
		}

		#endregion

		#region Statement building

		/// <summary>
		/// Parses the query text and returns the resulting statement tree.
		/// </summary>
		internal static AstStatement ParseQuery(string query)
		{
			var parser = new QueryLanguageStatement(query);
			parser.Parse();

			return parser.StatementSyntaxTree;
		}

		/// <summary>
		/// Validates the statement against the model and binds its parameters. When the statement
		/// requires a model copy, validation runs on a copy with change tracking off, so the
		/// caller's model stays unchanged. Failures are logged at Info level and rethrown, and
		/// transient relations are removed from the statement in finally on success and failure
		/// alike.
		/// </summary>
		internal void PrepareAstStatement(AstStatement astStatement, IEnumerable<QueryParameter> parameters, Model model, SelectSettings settings)
		{
			astStatement.TargetSupportsTVP = SupportsTableValuedParameters;

			if (astStatement.RequiresModelCopy)
			{
				model = new Model(model);
				model.TrackChanges = false;
			}

			try
			{
				this.AddParamsAndValidate(astStatement, model, settings, parameters);
			}
			catch (Exception exc)
			{
				Logger.Write(LogLevel.Info, exc.Message);
				throw;
			}
            finally
			{
				astStatement.RemoveTransientRelations();
			}
		}

		internal void AddParamsAndValidate(AstStatement astStatement, Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters)
		{
			AddParamsAndValidate(astStatement, model, settings, parameters, this.SupportsTableValuedParameters);
		}

		/// <summary>
		/// Checks table-valued parameters, adds every parameter to the statement's From clauses,
		/// then applies settings and validates the source entity. A table-valued parameter needs
		/// provider support and exactly one column of type Guid, string, decimal, bool or DateTime,
		/// nullable forms included. A Guid column must be named ElementUuid and any other type
		/// Element. For example, a string column named Element passes and a Guid column named Id
		/// fails.
		/// </summary>
		internal static void AddParamsAndValidate(AstStatement astStatement, Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, bool supportsTVP)
		{
			if (parameters != null)
			{
				foreach (var param in parameters)
				{
					var dataTableParam = param.Value as DataTable;
					if (dataTableParam != null)
                    {
						if (!supportsTVP)
						{
							throw new ArgumentException("This implementation of DbClient does not support table valued parameters.");
						}
						if (dataTableParam.Columns.Count != 1)
						{
							throw new ArgumentException("A table valued parameter must have exactly one column.");
						}
						if (dataTableParam.Columns[0].DataType != typeof(Guid) && dataTableParam.Columns[0].DataType != typeof(Guid?) && dataTableParam.Columns[0].DataType != typeof(string) && dataTableParam.Columns[0].DataType != typeof(decimal) && dataTableParam.Columns[0].DataType != typeof(decimal?) && dataTableParam.Columns[0].DataType != typeof(bool) && dataTableParam.Columns[0].DataType != typeof(bool?) && dataTableParam.Columns[0].DataType != typeof(DateTime) && dataTableParam.Columns[0].DataType != typeof(DateTime?))
						{
							throw new ArgumentException(string.Format("Unsupported table valued parameter column type: {0}.", dataTableParam.Columns[0].DataType.Name));
						}
						if (dataTableParam.Columns[0].DataType == typeof(Guid) || dataTableParam.Columns[0].DataType == typeof(Guid?))
						{
							if (dataTableParam.Columns[0].ColumnName != "ElementUuid")
							{
								throw new ArgumentException(string.Format("Invalid table valued parameter guid column name: '{0}' instead of 'ElementUuid'", dataTableParam.Columns[0].ColumnName));
							}
						}
						if (dataTableParam.Columns[0].DataType != typeof(Guid) && dataTableParam.Columns[0].DataType != typeof(Guid?) && dataTableParam.Columns[0].ColumnName != "Element")
						{
							throw new ArgumentException(string.Format("Invalid table valued parameter column name: '{0}' instead of 'Element'", dataTableParam.Columns[0].ColumnName));
						}	
					}
					// Every From clause found in the statement receives the parameter, not only
					// the top-level one.
					foreach (var fromClause in astStatement.FindElements<AstFrom>())
					{
						fromClause.AddParameter(param);
					}
				}
			}

			if (model.Entities.Contains(astStatement.FromClause.SourceEntityName))
			{
				// Every-query sets are refreshed before validation unless the settings skip them,
				// the model is in sync mode or no environment is given.
				if (!settings.SkipEveryQuerySetEvaluation && !model.IsSyncMode && settings.Environment != null)
				{
					settings.Environment.RefreshEveryQuerySets();
				}

                // IncludeAll from the settings can only switch it on; a statement that already
                // includes all keeps it.
                if (!astStatement.FromClause.IncludeAll)
                {
                    astStatement.FromClause.IncludeAll = settings.IncludeAll;
                }

                // Relations are never auto-included in sync mode or for variable select lists,
                // whatever the settings say.
                if (model.IsSyncMode || astStatement.SelectClause.VariableSelectList)
				{
					astStatement.FromClause.AutoIncludeRelations = false;
				}
				else
				{
					astStatement.FromClause.AutoIncludeRelations = settings.AutoIncludeRelations;
				}

				var entity = (ModelEntity)model.Entities[astStatement.FromClause.SourceEntityName];

				astStatement.ValidateEnvironment(entity, settings.Environment, settings.IgnorePermissions, settings.SkipEveryQuerySetEvaluation);
			}
			else
			{
				// An unknown source entity raises a SemanticException before any SQL is built.
				throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist", astStatement.FromClause.SourceEntityName));
			}
		}

		#endregion

		#region Select

		/// <summary>
		/// Runs the observable Select synchronously and collects every object into a list. The
		/// trace line shows at most the first 200 characters of the query.
		/// </summary>
		internal ICollection<EntityObject> Select(string query, Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters = null, SelectCache cache = null)
		{
			var sw = Stopwatch.StartNew();

			var stmtResult = this.Select(ParseQuery(query), model, settings, parameters, cache).ToEnumerable().ToList();

			sw.Stop();
			Logger.Write(LogLevel.Trace, $"Execute TCQL query: {((query.Length > 200) ? query.Substring(0, 200) : query)}\r\nDuration: {sw.ElapsedMilliseconds} ms");

			return stmtResult;
		}

		/// <summary>
		/// Without an open transaction, each query runs through SelectAsync, and a continuation
		/// completes its CompletionSource with the result, the inner exceptions or a cancellation.
		/// With a transaction open, the queries run one after another through Select on the shared
		/// connection, because SelectAsync opens its own connection and binds no transaction.
		/// </summary>
		internal void SelectMultipleAsync(IEnumerable<QueryRequest> queries, Model model, CancellationToken cancellationToken)
        {
            if (TransactionCount == 0)
            {
                foreach (var query in queries)
                {
                    var querySelectTask = this.SelectAsync(query, model, cancellationToken);

                    querySelectTask.ContinueWith(a =>
                    {
                        if (querySelectTask.IsFaulted)
                        {
                            query.CompletionSource.TrySetException(querySelectTask.Exception.InnerExceptions);
                        }
                        else if (querySelectTask.IsCanceled)
                        {
                            query.CompletionSource.TrySetCanceled();
                        }
                        else
                        {
                            query.CompletionSource.TrySetResult(querySelectTask.Result);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }
            else
            {
                foreach (var query in queries)
                {
                    try
                    {
                        // A failing query sets its own exception, and the loop continues with the
                        // next query.
                        var queryResult = this.Select(query.QueryTCQL, model, query.Settings, query.Parameters, query.Cache);
                        query.CompletionSource.SetResult(queryResult.ToArray());
                    }
                    catch (Exception ex)
                    {
                        query.CompletionSource.SetException(ex);
                    }
                }
            }
        }

		/// <summary>
		/// Returns a cold observable: nothing runs until subscription, and then everything runs
		/// synchronously on the subscribing thread. Each subscription prepares the statement, waits
		/// for the in-memory tasks and builds the SQL. It then streams rows under
		/// dbConnectionLockObject inside the retry strategy and calls OnCompleted, and any
		/// exception goes to OnError. The returned disposable does nothing, so unsubscribing does
		/// not stop the query.
		/// </summary>
		internal IObservable<EntityObject> Select(AstStatement astStatement, Model model, SelectSettings settings, IEnumerable<QueryParameter> parameters, SelectCache cache = null)
		{
			return Observable.Create<EntityObject>(o =>
			{
				SetThreadCulture();

				var isSyncMode = model.IsSyncMode;

				// A missing cache or missing settings are replaced by fresh instances for each
				// subscription.
				var selectCache = cache ?? SelectCache.CreateInstance();
				settings = settings ?? new SelectSettings();

				PrepareAstStatement(astStatement, parameters, model, settings);

				var inMemoryTasksTask = RunInMemoryTasks(astStatement);
				inMemoryTasksTask.Wait();

				// With cultures defined, the SQL uses the culture GetDesiredCultureOrDefault picks
				// for the thread culture set above; without cultures, no culture is passed.
				var culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
				var sqlStatement = BuildSelectStatement(astStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);

				DbConnection connection;
				DbCommand command;

				try
				{
					// totalStopwatch includes the wait for the lock, while withoutLockStopwatch starts once
					// the lock is held, so the difference between the two traced durations is the
					// time spent waiting.
					var totalStopwatch = Stopwatch.StartNew();
					var withoutLockStopwatch = new Stopwatch();

					lock (dbConnectionLockObject)
					{
						withoutLockStopwatch.Start();
						connection = GetConnection();

						command = null;

						try
						{
							RetryStrategy.Execute(() =>
							{
								command = FindOrCreateCommand(sqlStatement, connection);

								// The command joins a transaction only when one is open.
								if (TransactionCount > 0)
								{
									command.Transaction = currentTransaction;
								}

								AddSqlParameters(astStatement.Parameters, command);
								GetDataAdapter().SelectCommand = command;

								StreamFromDatabase(isSyncMode, settings, o, astStatement, selectCache, command);
							},
							() => "Select",
							() => "Select"
							);
						}
						finally
						{
							// FinishCommand receives null when command creation failed.
							FinishCommand(command);
							ReleaseConnection();
						}
					}

					totalStopwatch.Stop();
					withoutLockStopwatch.Stop();
					Logger.Write(LogLevel.Trace, $"Execute T-SQL query, duration: {totalStopwatch.ElapsedMilliseconds} ms, duration without lock {withoutLockStopwatch.ElapsedMilliseconds} ms");

					o.OnCompleted();
				}
				catch (Exception ex)
				{
					o.OnError(ex);
				}

				return () =>
				{
				};
			});
		}

		#region Loading methods

		/// <summary>
		/// Asynchronous counterpart that runs on a connection of its own from OpenConnectionAsync,
		/// which is disposed afterwards. It takes no lock and binds no transaction, so it does not
		/// join an open transaction.
		/// </summary>
		internal virtual async Task<EntityObject[]> SelectAsync(QueryRequest query, Model model, CancellationToken cancellationToken)
		{
			SetThreadCulture();

			var isSyncMode = model.IsSyncMode;

			var selectCache = query.Cache ?? SelectCache.CreateInstance();
			var settings = query.Settings ?? new SelectSettings();

			PrepareAstStatement(query.AstStatement, query.Parameters, model, settings);
			await RunInMemoryTasks(query.AstStatement);

			var culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
			var sqlStatement = BuildSelectStatement(query.AstStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);

			DbCommand cmd;

			var swStopwatch = Stopwatch.StartNew();
			EntityObject[] result = null;
			using (var connection = await OpenConnectionAsync(cancellationToken))
			{
				using (cmd = connection.CreateCommand())
				{
					cmd.Connection = connection;
					cmd.CommandText = sqlStatement;
					cmd.CommandType = CommandType.Text;

					AddSqlParameters(query.AstStatement.Parameters, cmd);
					GetDataAdapter().SelectCommand = cmd;

					// StreamFromDatabaseAsync reads all rows synchronously and returns an already
					// completed task.
					result = await StreamFromDatabaseAsync(isSyncMode, settings, query.AstStatement, selectCache, cmd);
				}
			}
			swStopwatch.Stop();
			Logger.Write(LogLevel.Trace, $"Execute T-SQL query, duration: {swStopwatch.ElapsedMilliseconds} ms");
			return result;
		}

		protected internal abstract Task<DbConnection> OpenConnectionAsync(CancellationToken cancellationToken);
		#endregion

		#region Localized text values

		/// <summary>
		/// Fills an object's localized text values. A null object throws ArgumentException, and an
		/// object outside any model throws InvalidOperationException. An empty culture list returns
		/// early without creating the collection, and new objects get the collection but no query.
		/// Each localized text property is read from the column named property plus culture
		/// database name; for example, Description with de gives Description_de. Null columns leave
		/// that localization unset.
		/// </summary>
		internal void ReadLocalizedTextValues(EntityObject entityObject)
		{
			if (entityObject == null)
			{
				throw new ArgumentException("Cannot load localized value for null instance");
			}

			var model = entityObject.Entity.Parent as Model;

			if (model != null)
			{
				if (model.Cultures != null && !model.Cultures.Any())
				{
					return;
				}

				entityObject.LocalizedPropertyValues = LocalizedTextPropertyCollection.Create(entityObject);

				// new objects don't have localized values
				if (entityObject.IsNew)
				{
					return;
				}

				lock (dbConnectionLockObject)
				{
					var connection = GetConnection();

					try
					{
						using (var command = connection.CreateCommand())
						{
							command.Connection = connection;
							command.Transaction = CurrentTransaction;
							command.CommandText = this.DbDataAdapter.GetReadLocalizedTextValuesCommandText(entityObject, model.Cultures.ToArray());
							command.CommandType = CommandType.Text;

							using (var reader = ExecuteReaderProxyWithRetry(command, RetryStrategy))
							{
								while (reader.Read())
								{
									// localization _entity object has maximum one row in db for this entityobjectId
									foreach (var property in entityObject.Entity.Properties.OfType<TextProperty>().Where(p => p.IsLocalized))
									{
										foreach (var culture in model.Cultures)
										{
											var contentName = property.Name + "_" + culture.DatabaseName;

											// If the db value is not DBNull, i.e. there is a localized value, set this value in the localized value collection
											if (!Convert.IsDBNull(reader[contentName]))
											{
												// Set _entity object property (no changes must be logged yet!)
												entityObject.LocalizedPropertyValues[property.Name].Localizations[culture.Name].SetValue(reader[contentName].ToString(), markAsChanged: false);
											}
										}
									}
								}
							}
						}
					}
					catch (Exception exc)
					{
						Logger.Write(LogLevel.Error, "ReadLocalizedTextValues: {0}\r\n{1}", exc.Message, exc.StackTrace);
						throw;
					}
					finally
					{
						ReleaseConnection();
					}
				}
			}
			else
			{
				throw new InvalidOperationException("Cannot get localizations for an object that is not attached to a model.");
			}
		}

		#endregion

		/// <summary>
		/// Renders the select SQL. A row limit applies only when rowCount is neither null nor -1,
		/// so -1 means unlimited. With DumpFullQueryToLog set, the trace also receives literal
		/// parameter declarations, leaving out LastSentAnchor and CurrentVersion.
		/// </summary>
		internal string BuildSelectStatement(AstStatement ast, long? rowCount, bool withUpdLock, Culture culture)
		{
			var tplSel = new SelectTemplate(DbSchemaAdapter.Dialect, ast.FromClause);
			tplSel.PrimaryCulture = culture;

			tplSel.selectStatement(rowCount != null && rowCount != -1, rowCount, ast, TenantSchema, withUpdLock);

			var sql = tplSel.TransformText();

			if (DumpFullQueryToLog)
			{
				var parametersWithoutLastSentVersion = ast.Parameters.Where(p => p.Name != "LastSentAnchor" && p.Name != "CurrentVersion").ToList();
				var parameterDebugTpl = new SelectTemplate(DbSchemaAdapter.Dialect, null);
				parameterDebugTpl.PrimaryCulture = culture;
				parameterDebugTpl.DebugWriteLiteralParams(parametersWithoutLastSentVersion, TenantSchema);
				var dbg = parameterDebugTpl.TransformText();

				var fullQuery = string.Format("{0}\r\n{1}", dbg, sql);

				Logger.Write(LogLevel.Trace, fullQuery);
			}

			return sql;
		}

		/// <summary>
		/// Uses the same mapping and deserialization as StreamFromDatabase but collects the objects
		/// into an array. All work runs synchronously before the completed task is returned.
		/// </summary>
		internal Task<EntityObject[]> StreamFromDatabaseAsync(bool isSyncMode, SelectSettings settings, AstStatement resultTree, SelectCache cache, DbCommand cmd)
		{
			var returnItems = new List<EntityObject>();

			using (var reader = ExecuteReaderProxyWithRetry(cmd, RetryStrategy))
			{
				if (reader.Read())
				{
					var tableMapping = BuildTableMapping(reader, resultTree.FromClause.AliasForQuery, resultTree, resultTree.FromClause.IncludedRelations, resultTree.SelectClause.ResultModelEntity, resultTree.SelectClause.NeedsNewId ? "ObjectUuid" : resultTree.SelectClause.ResultModelEntity.Name + "Uuid", true);
					var deserializationHelper = new QueryResultDeserialization(BlobStorage, settings.BlobHandling, blobEncryptionKey, settings, cache, isSyncMode, resultTree.SelectClause.ReadVersionInfoOnly);

					do
					{
						var variableSelectList = resultTree.SelectClause.VariableSelectList;
						var deserializedObject = deserializationHelper.DeserializeRow(tableMapping, reader, resultTree.SelectClause, variableSelectList);

						foreach (var entrMemberNameAndLamba in resultTree.SelectClause.InMemoryEvaluatedMembers)
						{
							deserializedObject.SetMember(entrMemberNameAndLamba.Key, entrMemberNameAndLamba.Value.Function(deserializedObject));
						}

						returnItems.Add(deserializedObject);
					}
					while (reader.Read());
				}
			}

			FinishCommand(cmd);

			return Task.FromResult(returnItems.ToArray());
		}

		/// <summary>
		/// Converts query parameters to provider parameters: null becomes DBNull, an EntityObject
		/// becomes its ObjectUuid, a ulong becomes the bytes from UnsignedLongToByte, and anything
		/// else passes through unchanged. String parameters get size 4000. A DataTable on a
		/// SqlParameter becomes a structured parameter with the tenant's table type name. A name
		/// already present on the command is skipped, so the first occurrence wins.
		/// </summary>
		protected void AddSqlParameters(IEnumerable<QueryParameter> queryParameters, DbCommand cmd)
		{
			foreach (var param in queryParameters)
			{
				var parameter = cmd.CreateParameter();
				parameter.ParameterName = param.FullName;
				parameter.Direction = ParameterDirection.Input;

				if (param.Value == null)
				{
					parameter.Value = DBNull.Value;
				}
				else
				{
					var entityObject = param.Value as EntityObject;
					var ulongNullableValue = param.Value as ulong?;
					if (entityObject != null)
					{
						parameter.Value = entityObject.ObjectUuid;
					}
					else if (ulongNullableValue != null)
					{
						parameter.Value = DbAdapter.UnsignedLongToByte((ulong)ulongNullableValue);
					}
					else
					{
						parameter.Value = param.Value;
					}
				}

				if (parameter.DbType == DbType.String)
				{
					parameter.Size = 4000;
				}

				var sqlParam = parameter as SqlParameter;

				if (parameter.Value is DataTable && sqlParam != null)
				{
					var table = parameter.Value as DataTable;
					sqlParam.SqlDbType = SqlDbType.Structured;
					sqlParam.TypeName = TableValuedParameterHelper.GetTypeName(TenantSchema, table);
				}

				if (!cmd.Parameters.Contains(parameter.ParameterName))
				{
					cmd.Parameters.Add(parameter);
				}
			}
		}

		/// <summary>
		/// Builds the map from reader column indexes to entity properties and relations, recursing
		/// into included relations. Columns are named alias_member; for example, alias X and
		/// property Description give X_Description. A missing column yields index -1 and is left
		/// out. Version and sync source columns are mapped only for fixed select lists.
		/// </summary>
		private static ResultTableMapping BuildTableMapping(DbDataReader reader, string @alias, AstStatement statement, IEnumerable<JoinDescription> relations, ModelEntityBase modelEntity, string columnName, bool isTopLevel)
		{
			var tableMapping = new ResultTableMapping();

			tableMapping.ModelEntity = modelEntity;

			var propertyMap = new List<ResultColumnMapping>(modelEntity.PersistedProperties.Count());

			ModelProperty objectUuidProperty = null;
			// Entities with an ObjectUuid property use that column when present. Others look up
			// the passed column name, such as X_ProjectUuid, which may stay -1.
			if (modelEntity.Properties.TryGetValue("ObjectUuid", out objectUuidProperty))
			{
				var propertyReaderColumnName = alias + "_" + objectUuidProperty.Name;
				var index = reader.IndexOf(propertyReaderColumnName);

				if (index > -1)
				{
					tableMapping.ObjectUuidColumnIndex = index;
				}
			}
			else
			{
				tableMapping.ObjectUuidColumnIndex = reader.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}_{1}", alias, columnName));
			}

			if (!statement.SelectClause.VariableSelectList)
			{
				tableMapping.CreationVersionColumnIndex = reader.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}_CreationVersion", alias));
				tableMapping.LastUpdateVersionColumnIndex = reader.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}_LastUpdateVersion", alias));
				tableMapping.CurrentSyncSourceColumnIndex = reader.IndexOf(string.Format(CultureInfo.InvariantCulture, "{0}_CurrentSyncSource", alias));
			}

			foreach (var propertyToSerialize in modelEntity.PersistedProperties)
			{
				// index of column (alias_colname) in reader
				var propertyReaderColumnName = alias + "_" + propertyToSerialize.Name;
				var index = reader.IndexOf(propertyReaderColumnName);

				if (index > -1)
				{
					var columnMap = new ResultColumnMapping();
					columnMap.DbColumnIndex = index;
					columnMap.ContentMapIndex = modelEntity.ContentMap.TryGetIndex(propertyToSerialize.Name);
					columnMap.ModelProperty = propertyToSerialize;

					propertyMap.Add(columnMap);
				}
			}

			var relationList = new List<ResultRelationMapping>(relations.Count());

			// relations
			var relMapping = new Action<RelationBase, JoinDescription, ResultRelationMapping>((relation, includedRelation, rm) =>
			{

				// Included relations map their target recursively, with the target's alias and its
				// own include list. Non-included relations arrive with their storage-column
				// mappings already set.
				if (includedRelation != null)
				{
					rm.Relations = new[] { BuildTableMapping(reader, includedRelation.AliasOfTarget, statement, includedRelation.RelationSubReferences, includedRelation.ReferencedRelation.Target, includedRelation.ReferencedRelation.Target.Name + "Uuid", false) };
				}

				// Only relations whose target object column is present in the result are added to the output
				if (rm.Relations.First().ObjectUuidColumnIndex > -1)
				{
					relationList.Add(rm);
				}
			});

			foreach (var relation in modelEntity.AllRelations)
			{
				var includedRelation = relations.FirstOrDefault(r => r.ReferencedRelation.Name == relation.Name);

				// Only the top level consults the select list; nested mappings rely on the include
				// list alone.
				if (includedRelation == null &&
					statement.SelectClause.VariableSelectList && isTopLevel)
				{
					// Check if relation has been specified for output in a variable select list
					// e.g. Select Activity.CreatedBy.*

					var foundRelation = statement.SelectClause.SelectListRelations.FirstOrDefault(r => r.Identifier == relation.Name);
					if (foundRelation != null)
					{
						if (foundRelation.Value != null)
						{
							includedRelation = (foundRelation.Value as AstMemberAccess).RelationReference;
						}
					}
				}

				ResultRelationMapping rm = null;

				if (includedRelation != null)
				{
					rm = new ResultRelationMapping();
					rm.Relation = relation;
					rm.RelationName = relation.Name;
					rm.IsIncludedRelation = true;
					rm.RelationIndex = modelEntity.ContentMap.TryGetIndex(relation.Name);

					relMapping(relation, includedRelation, rm);
				}
				else if (!statement.SelectClause.VariableSelectList && relation is Relation)
				{
					// For non-included relations on a fixed select list, each storage column is
					// mapped as a target id only; relation kinds other than Relation are skipped.
					rm = new ResultRelationMapping();
					rm.Relation = relation;
					rm.RelationName = relation.Name;
					rm.IsIncludedRelation = false;
					rm.RelationIndex = modelEntity.ContentMap.TryGetIndex(relation.Name);
					rm.Relations = ((Relation)relation).StorageColumns.Select(sc =>
												  {
													  var storageColumnName = string.Format("{0}_{1}", alias, sc.Name);
													  var colIdx = reader.IndexOf(storageColumnName);
													  return new ResultTableMapping { ObjectUuidColumnIndex = colIdx, ModelEntity = sc.RelationTarget };
												  }).ToArray();

					relMapping(relation, null, rm);
				}
			}

			tableMapping.Properties = propertyMap.ToArray();
			tableMapping.Relations = relationList.ToArray();

			return tableMapping;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Deserializes a data contract object from a string by encoding it as UTF-16 bytes.
		/// Normalization is off, object references are not preserved, extension data is ignored and
		/// the object graph size is unlimited.
		/// </summary>
		private T ReadObject<T>(string input) where T : class
		{
			var reader = new XmlTextReader(new MemoryStream(Encoding.Unicode.GetBytes(input)));
			reader.Normalization = false;

			var serializer = new DataContractSerializer(typeof(T),
				new DataContractSerializerSettings
				{
					MaxItemsInObjectGraph = int.MaxValue,
					IgnoreExtensionDataObject = true,
					PreserveObjectReferences = false
				});

			return serializer.ReadObject(reader) as T;
		}

		private void ExecuteInstallationTemplate(Guid componentGuid, string templateName)
		{
			lock (dbConnectionLockObject)
			{
				var dbConnection = GetConnection();

				try
				{
					BeginTransactionInternal();

					try
					{
						using (var command = dbConnection.CreateCommand())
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
							command.CommandText = template.TransformText();
							command.Transaction = CurrentTransaction;

							var param = dbDataAdapter.CreateParameter(command, typeof(Guid));
							param.ParameterName = "@guid";
							param.Value = componentGuid;
							command.Parameters.Add(param);

							command.ExecuteNonQueryWithRetry(RetryStrategy);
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
		/// Traces nesting changes only at Trace level and only when the logical call context
		/// carries a sync session id. The line shows the count before and after the change, plus
		/// the stack. Any failure here is swallowed, so logging never interrupts a transaction
		/// change.
		/// </summary>
		private void LogTransactionInformation(bool isIncrementing)
		{
			if (Logger.LogLevel == LogLevel.Trace)
			{
				try
				{
					var sessionId = System.Runtime.Remoting.Messaging.CallContext.LogicalGetData("DaldaVia.Data.Sync.SessionId");

					if (sessionId != null)
					{
						Logger.Write(LogLevel.Trace, "Transaction for {0} on {1} from {2} to {3} at:\r\n{4}", sessionId, GetType().Name, TransactionCount, TransactionCount + (isIncrementing ? 1 : -1), new StackTrace(true));
					}
				}
				catch
				{
					// Intentionally left empty
				}
			}
		}
		#endregion

		/// <summary>
		/// Selects which of the two per-entity anchors GetAnchor and SetAnchor read or write.
		/// </summary>
		private enum AnchorType
        {
            LastSentAnchor,
            LastReceivedAnchor
        }

		/// <summary>
		/// Reads one anchor for an entity, returning 0 when there is no row or the value is null.
		/// The stored bytes are most significant first and are reversed before BitConverter; on a
		/// little-endian machine, bytes 00 00 00 00 00 00 01 2C give 300.
		/// </summary>
		private ulong GetAnchor(Guid entityUuid, AnchorType anchorType)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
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
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var entityUuidParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        entityUuidParam.ParameterName = "@entityUuid";
                        entityUuidParam.Value = entityUuid;
                        command.Parameters.Add(entityUuidParam);

                        var result = command.ExecuteScalarWithRetry(RetryStrategy);

                        if (Convert.IsDBNull(result) || result == null)
                        {
                            return Convert.ToUInt64(0);
                        }
                        else
                        {
                            return BitConverter.ToUInt64(((byte[])result).Reverse().ToArray(), 0);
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
        /// Writes an anchor in the byte form produced by UnsignedLongToByte, within the current
        /// transaction.
        /// </summary>
        private void SetAnchor(ulong anchor, Guid entityUuid, AnchorType anchorType)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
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
                        command.CommandText = template.TransformText();
                        command.Transaction = CurrentTransaction;

                        var anchorParam = dbDataAdapter.CreateParameter(command, typeof(byte[]));
                        anchorParam.ParameterName = "@anchor";
                        anchorParam.Value = DbAdapter.UnsignedLongToByte(anchor);
                        command.Parameters.Add(anchorParam);

                        var entityUuidParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                        entityUuidParam.ParameterName = "@entityUuid";
                        entityUuidParam.Value = entityUuid;
                        command.Parameters.Add(entityUuidParam);

                        command.ExecuteNonQueryWithRetry(RetryStrategy);
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
		/// Gets all foreign key constraints in the current database instance.
		/// </summary>
		/// <returns>The list of foregein key constraint names.</returns>
		private IEnumerable<string> GetForeignKeyConstraints()
        {
            // Reads the constraint names for the tenant schema, skipping nulls;
            // ForeignKeyConstraintNames caches the result for five minutes.
            var foreignKeyConstraintNames = new List<string>();

            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    using (var command = connection.CreateCommand())
                    {
						var template = new SqlGetConstraintsTemplate(DbSchemaAdapter.Dialect);
						template.GetConstraints(TenantSchema);
						command.CommandText = template.TransformText();
						command.Transaction = CurrentTransaction;

                        using (var reader = command.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            while (reader.Read())
                            {
                                if (!Convert.IsDBNull(reader["CONSTRAINT_NAME"]))
                                {
                                    foreignKeyConstraintNames.Add(reader["CONSTRAINT_NAME"].ToString());
                                }
                            }
                        }

                        return foreignKeyConstraintNames;
                    }
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Reads the stored version bytes, reverses them for BitConverter and adds one; stored
        /// bytes 00 00 00 00 00 00 01 2C give 301. It runs on the caller's connection and
        /// transaction and takes no lock.
        /// </summary>
        internal ulong GetCurrentVersion(DbConnection connection, DbTransaction transaction)
        {
            var version = (ulong)0;

            using (var command = connection.CreateCommand())
            {
                var template = new DataTemplates(DbDataAdapter.Dialect);
                template.GetCurrentVersion(TenantSchema);
                command.Transaction = transaction;
                command.CommandText = template.TransformText();

                version = BitConverter.ToUInt64(
                    Enumerable.ToArray(
                        Enumerable.Reverse(
                            ((byte[])command.ExecuteScalarWithRetry(RetryStrategy))
                        )
                    ), 0);

                version += 1;
            }

            return version;
        }

        /// <summary>
        /// Writes the version as 8 bytes, most significant first; on a little-endian machine, 301
        /// becomes 00 00 00 00 00 00 01 2D. It uses the caller's connection and transaction and
        /// takes no lock.
        /// </summary>
        internal void SetCurrentVersion(ulong lastVersion,DbConnection connection, DbTransaction transaction)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;

                var template = new DataTemplates(dbDataAdapter.Dialect);
                template.SetCurrentVersion(TenantSchema);
                command.CommandText = template.TransformText();

                var parameter = command.CreateParameter();
                parameter.ParameterName = "@currentTime";
                parameter.Value = BitConverter.GetBytes(lastVersion).Reverse().ToArray();
                parameter.DbType = DbType.Binary;
                command.Parameters.Add(parameter);

                command.ExecuteNonQueryWithRetry(RetryStrategy);
            }
        }

        /// <summary>
        /// Binds this database to one server replica. The first call stores the guid; later calls
        /// must pass the same guid, or an error is logged and an ArgumentException thrown. The read
        /// and the write run in one nesting level, and the read goes through the GetSyncConfig
        /// overload that binds the current transaction.
        /// </summary>
        internal void VerifyOrSetServerReplicaId(Guid guid)
        {
            lock (dbConnectionLockObject)
            {
                var connection = GetConnection();

                try
                {
                    BeginTransactionInternal();

                    try
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.Transaction = CurrentTransaction;

                            var syncConfig = this.GetSyncConfig(connection, CurrentTransaction);
                            if (syncConfig.ServerReplicaId != null)
                            {
                                if (syncConfig.ServerReplicaId != guid)
                                {
                                    var message = string.Format(CultureInfo.InvariantCulture, "Tried to sync with server ({0}), but the guid {1} was not valid.", ConnectionName, guid.ToString());
                                    Logger.Write(LogLevel.Error, message);
                                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The guid {0} that was supplied is not valid", guid.ToString()));
                                }
                            }

                            if (syncConfig.ServerReplicaId == null)
                            {
								var template = new DataTemplates(DbDataAdapter.Dialect);
								template.SetServerReplicaId(TenantSchema);
								command.CommandText = template.TransformText();

								var serverParam = dbDataAdapter.CreateParameter(command, typeof(Guid));
                                serverParam.ParameterName = "@serverReplicaId";
                                serverParam.Value = guid;
                                command.Parameters.Add(serverParam);

                                command.ExecuteNonQueryWithRetry(RetryStrategy);
                            }
                        }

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
        /// Each of these four wrappers only picks the anchor type for GetAnchor or SetAnchor.
        /// </summary>
        internal ulong GetLastSentAnchor(Guid entityUuid)
        {
            return GetAnchor(entityUuid, AnchorType.LastSentAnchor);
        }

        internal ulong GetLastReceivedAnchor(Guid entityUuid)
        {
            return GetAnchor(entityUuid, AnchorType.LastReceivedAnchor);
        }

        internal void SetLastSentAnchor(ulong sentAnchor, Guid entityUuid)
        {
            SetAnchor(sentAnchor, entityUuid, AnchorType.LastSentAnchor);
        }

        internal void SetLastReceivedAnchor(ulong receivedAnchor, Guid entityUuid)
        {
            SetAnchor(receivedAnchor, entityUuid, AnchorType.LastReceivedAnchor);
        }
    }
}
