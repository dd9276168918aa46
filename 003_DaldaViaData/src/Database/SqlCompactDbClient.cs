/*
 * Wraps an encrypted SQL Server Compact file database for one user account and tenant schema.
 * CreateInternal opens the first connection and, depending on the native error, converts, upgrades
 * or repairs the file before handing back a fresh client. Queries and prepared statements go
 * through one command cache keyed by SQL text, and every command use ends in FinishCommand, which
 * clears its parameters and purges idle entries. All database work takes DbConnectionLockObject,
 * then GetConnection, and releases the connection in a finally block. The fetch-queue methods add,
 * list and remove blob references for one direction, "D" for download or "U" for upload.
 */
namespace DaldaVia.Data.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using DaldaVia.Common;
    using DaldaVia.Common.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Properties;
    using DaldaVia.Data.QueryLanguage;

    /// <summary>
    /// Client to communicate with SqlCe database.
    /// </summary>
    public sealed class SqlCompactDbClient : DbClient
    {
        /// <summary>
        /// Cached commands keyed by their exact SQL text, so two statements that differ only in
        /// whitespace get separate entries; guarded by DbConnectionLockObject in the query paths.
        /// </summary>
        private Dictionary<string, CommandCacheEntry> commandCache = new Dictionary<string, CommandCacheEntry>();

        /// <summary>
        /// Counts cache lookups that reused a command; only ClearCommandCache resets it,
        /// ClearPreparedQueries does not.
        /// </summary>
        private long commandCacheHits;

        /// <summary>
        /// Counts cache lookups that had to create a command; reset together with the hit counter.
        /// </summary>
        private long commandCacheMisses;

        /// <summary>
        /// Makes the SQL Server Compact provider known to DbProviderFactories, which the constructor asks by its invariant name.
        /// </summary>
        static SqlCompactDbClient()
        {
            System.Data.SqlServerCe.SqlCeProviderFactory.Register();
        }

        /// <summary>
        /// Passes the provider factory found by its invariant name and a data adapter bound to the
        /// tenant schema to the base client.
        /// </summary>
        internal SqlCompactDbClient(DbClientSettings settings, string tenantSchema)
            : base(settings, DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0"), new SqlCompactDataAdapter(tenantSchema), true)
        {
            // Reads the raw settings connection string, not the encrypted one, so the file mode
            // comes straight from the caller's configuration.
            var scsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString);
            // Case-sensitive ordinal comparison: only the exact value "Exclusive" turns exclusive
            // mode on.
            IsExclusiveMode = scsb.FileMode == "Exclusive";
        }

        /// <summary>
        /// Returns true, if the connected Provider supports tale valued parameters. If not, use SplittingTableValuedParameters as a workaround
        /// </summary>
        public override bool SupportsTableValuedParameters
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true, if the connected Provider supports no check statements to disable foreign key constraint checking. If not, DBClient will disable the constraints manually.
        /// </summary>
        public override bool SupportsNoCheckConstraint
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// One-line summary of the cache counters, such as "CommandCache: 12 Hits, 3 Misses".
        /// </summary>
        internal override string StatisticsText
        {
            get
            {
                return $"CommandCache: {this.commandCacheHits} Hits, {this.commandCacheMisses} Misses";
            }
        }

        /// <summary>
        /// Dumps every cached statement with its hit count and last access time, the time formatted
        /// in the current culture.
        /// </summary>
        internal override string StatisticsTextWithQueries
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in this.commandCache)
                {
                    sb.AppendLine($"=== Entry with {kv.Value.Hits} Hits, last Accessed: {kv.Value.LastAccess}");
                    sb.AppendLine(kv.Key);
                    sb.AppendLine("=========================");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Blob garbage collection is skipped whenever the file was opened in exclusive mode, as
        /// read in the constructor.
        /// </summary>
        protected override bool SkipBlobGarbageCollection => IsExclusiveMode;

        private bool IsExclusiveMode { get; set; }

        /// <summary>
        /// Creates a database file.
        /// </summary>
        /// <param name="connectionString">Connection string to the database file to be created.</param>
        /// <param name="userAccountId">User Account Id.</param>
        public static void CreateDatabase(string connectionString, Guid userAccountId)
        {
            // The new file always gets the per-account password from GetConnectionStringInternal,
            // whatever encryption settings the caller's string holds; the engine is disposed once
            // the file exists.
            using (var install = new System.Data.SqlServerCe.SqlCeEngine())
            {
                install.LocalConnectionString = GetConnectionStringInternal(connectionString, userAccountId);
                install.CreateDatabase();
            }
        }

        /// <summary>
        /// Returns the folder that holds the database file, not the file path itself.
        /// </summary>
        public string GetDatabasePath()
        {
            return GetDatabasePathFromConnectionString(this.ConnectionString);
        }

        /// <summary>
        /// Builds the client and opens a connection once to surface file problems early; for three
        /// specific native errors it converts, upgrades or repairs the file and replaces the client
        /// with a new one, and any other SqlCe error is logged and rethrown.
        /// </summary>
        internal static DbClient CreateInternal(DbClientSettings settings)
        {
            // default behavior...
            var sqlCompactClient = new SqlCompactDbClient(settings, settings.TenantSchema);

            // A strategy supplied in the settings wins; otherwise the default strategy is built
            // around this client instance.
            var retryStrategy = settings.RetryStrategy ?? new SqlCompactRetryStrategy(sqlCompactClient);

            sqlCompactClient.RetryStrategy = retryStrategy;

            try
            {
                // Opening the connection here is what raises the SqlCeException that the branches
                // below react to.
                sqlCompactClient.GetConnection();
            }
            catch (System.Data.SqlServerCe.SqlCeException ex)
            {
                // This branch opens the file without a password and compacts it into a copy
                // written with the connection settings from GetConnectionString, then swaps the
                // copy in.
                if (ex.NativeError == 25028)
                {
                    // Encryption is turned off and the password removed so the existing file can
                    // be opened as it is, in exclusive mode.
                    var targetCsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(sqlCompactClient.GetConnectionString(settings)) { Encrypt = false };
                    targetCsb.Remove("Password");
                    targetCsb.FileMode = "Exclusive";
                    string unencryptedConnectionStringCreateNew = targetCsb.ConnectionString;
                    string originPath = targetCsb.DataSource;
                    // Replace acts on every ".tic" in the path; for "user.tic" the copy is
                    // "user.conversion.tic" and the backup "user.preEncryption.tic".
                    string conversionPath = originPath.Replace(".tic", ".conversion.tic");
                    string backupPathFile = originPath.Replace(".tic", ".preEncryption.tic");

                    // The builder is reloaded from GetConnectionString, so this target string
                    // keeps whatever Encrypt and Password values that method produced.
                    targetCsb.ConnectionString = sqlCompactClient.GetConnectionString(settings);
                    targetCsb.DataSource = targetCsb.DataSource.Replace(originPath, conversionPath);
                    targetCsb.FileMode = "Exclusive";
                    string unencryptedConnectionStringTarget = targetCsb.ConnectionString;
                    using (var sqlCeEngine = new System.Data.SqlServerCe.SqlCeEngine(unencryptedConnectionStringCreateNew))
                    {
                        // The enhanced check must pass before Compact runs; a file that fails it
                        // is logged as corrupt and the exception ends client creation.
                        if (sqlCeEngine.Verify(System.Data.SqlServerCe.VerifyOption.Enhanced))
                        {
                            sqlCeEngine.Compact(unencryptedConnectionStringTarget);
                        }
                        else
                        {
                            Logger.Write(LogLevel.Error, Resource.DbClient_DbCorrupt);
                            throw new Exception(Resource.DbClient_DbCorrupt);
                        }
                    }

                    // The original is moved aside first because File.Move fails when the
                    // destination exists; only then can the compacted copy take its name.
                    File.Move(originPath, backupPathFile);
                    File.Move(conversionPath, originPath);

                    // The replacement client reads the same settings and so opens the swapped-in
                    // file.
                    sqlCompactClient = new SqlCompactDbClient(settings, settings.TenantSchema);
                }
                else if (ex.NativeError == 25138)
                {
                    // This branch upgrades the file in place under an exclusive connection after
                    // copying it to a backup.
                    var targetCsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(sqlCompactClient.GetConnectionString(settings)) { FileMode = "Exclusive" };
                    string connectionString = targetCsb.ConnectionString;
                    string originPath = targetCsb.DataSource;
                    string backupPathFile = originPath.Replace(".tic", ".preSqlCe4.tic");

                    // File.Copy does not overwrite, so an existing "*.preSqlCe4.tic" from an
                    // earlier attempt makes this throw before any upgrade.
                    File.Copy(originPath, backupPathFile);
                    using (var sqlCeEngine = new System.Data.SqlServerCe.SqlCeEngine(connectionString))
                    {
                        if (sqlCeEngine.Verify(System.Data.SqlServerCe.VerifyOption.Enhanced))
                        {
                            try
                            {
                                // Upgrade works on the file named in the engine's connection
                                // string, and the enhanced check is repeated afterwards to confirm
                                // the result.
                                sqlCeEngine.Upgrade();
                                if (!sqlCeEngine.Verify(System.Data.SqlServerCe.VerifyOption.Enhanced))
                                {
                                    Logger.Write(LogLevel.Error, Resource.DbClient_CouldNotUpgradeDB);
                                    File.Replace(backupPathFile, originPath, null);
                                    throw new Exception(Resource.DbClient_CouldNotUpgradeDB);
                                }
                            }
                            catch (System.Data.SqlServerCe.SqlCeException exception)
                            {
                                // SqlCe errors raised during the upgrade are logged with their
                                // message and wrapped, keeping the original as the inner
                                // exception.
                                Logger.Write(LogLevel.Error, Resource.DbClient_CouldNotUpgradeDBGeneric + " " + exception.Message);
                                File.Replace(backupPathFile, originPath, null);
                                throw new Exception(Resource.DbClient_CouldNotUpgradeDBGeneric, exception);
                            }
                        }
                        else
                        {
                            Logger.Write(LogLevel.Error, Resource.DbClient_PreVerificationFailed);
                            throw new Exception(Resource.DbClient_PreVerificationFailed);
                        }
                    }

                    // Reached only when the upgrade and the second verification both succeeded.
                    sqlCompactClient = new SqlCompactDbClient(settings, settings.TenantSchema);
                }
                else if (ex.NativeError == 25017)
                {
                    // if database was not closed properly repair it
                    var targetCsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(sqlCompactClient.GetConnectionString(settings));
                    // The backup name carries today's date in year-month-day form, so at most one
                    // repair backup per day can be created; a second copy on the same day throws.
                    string sourcepath = targetCsb.DataSource;
                    string backupPathFile = sourcepath.Replace(".tic", $".preRepair.{DateTime.Now.ToString("yyyy-MM-dd")}.tic");
                    File.Copy(sourcepath, backupPathFile);
                    // HandleDatabaseMaintenance re-applies the per-account password and exclusive
                    // mode, verifies, and repairs with RecoverAllPossibleRows only if verification
                    // fails.
                    if (HandleDatabaseMaintenance(targetCsb.ToString(), settings.UserAccountId, System.Data.SqlServerCe.RepairOption.RecoverAllPossibleRows))
                    {
                        sqlCompactClient = new SqlCompactDbClient(settings, settings.TenantSchema);
                    }
                    else
                    {
                        // When repair did not lead to a verified file, the original open error is
                        // rethrown with its stack trace intact.
                        Logger.Write(LogLevel.Error, ex.Message);
                        throw;
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Error, ex.Message);
                    throw;
                }
            }
            // Set on whichever client is returned, the first one or a replacement built in a
            // recovery branch.
            sqlCompactClient.RetryStrategy = settings.RetryStrategy ?? new SqlCompactRetryStrategy(sqlCompactClient);
            sqlCompactClient.DatabaseConnectionMode = DatabaseConnectionMode.ImplicitTransaction;
            return sqlCompactClient;
        }

        /// <summary>
        /// Extracts the value after the first "Data Source=" up to the next ';' or the end of the
        /// string, strips double quotes and returns its directory; a null or empty string, a
        /// missing key or an empty value yields an empty string.
        /// </summary>
        internal static string GetDatabasePathFromConnectionString(string connectionString)
        {
            string result = string.Empty;
            if (!string.IsNullOrEmpty(connectionString))
            {
                // Ordinal and case-sensitive: "data source=" or "Data Source =" is not found and
                // gives an empty result.
                int idx = connectionString.IndexOf("Data Source=", StringComparison.Ordinal);
                if (idx >= 0)
                {
                    idx += "Data Source=".Length;
                    // For "Data Source=C:\db\app.tic;Password=x" the value is "C:\db\app.tic" and
                    // the result "C:\db".
                    int end = connectionString.IndexOf(';', idx);
                    if (end == -1)
                    {
                        end = connectionString.Length;
                    }

                    // An empty value, as in "Data Source=;", leaves the result empty instead of
                    // calling the path methods with nothing.
                    if (end > idx)
                    {
                        // GetFullPath resolves a relative value against the process's current
                        // directory before the folder is taken.
                        result = Path.GetDirectoryName(Path.GetFullPath(connectionString.Substring(idx, end - idx).Replace("\"", string.Empty)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if the exception has to be ignored during cyclic constraint handling.
        /// </summary>
        /// <param name="e">Exception that will be checked.</param>
        /// <returns>Returns if exception has to be ignored.</returns>
        protected override bool IgnoreExceptionDuringCyclicConstraintHandling(Exception e)
        {
            // Whatever the base class already ignores stays ignored here.
            if (base.IgnoreExceptionDuringCyclicConstraintHandling(e))
            {
                return true;
            }

            var sqlCeException = e as System.Data.SqlServerCe.SqlCeException;
            // An inner exception replaces the outer one for the check, so an outer SqlCeException
            // with a non-SqlCe inner exception is not ignored; only native error 25060 counts.
            if (e.InnerException != null)
            {
                sqlCeException = e.InnerException as System.Data.SqlServerCe.SqlCeException;
            }

            // missing constraints
            return sqlCeException != null && sqlCeException.NativeError == 25060;
        }

        /// <summary>
        /// Instance entry point that forwards to the static builder so callers holding a DbClient
        /// get the same password rules.
        /// </summary>
        internal override string GetConnnectionString(string clientConnectionString, Guid userAccountId)
        {
            return GetConnectionStringInternal(clientConnectionString, userAccountId);
        }

        /// <summary>
        /// Gets connection string for desired user account.
        /// </summary>
        /// <param name="clientConnectionString">Base connection string.</param>
        /// <param name="userAccountId">Id of the user account.</param>
        /// <returns>Connection string for desired user account.</returns>
        public static string GetConnectionStringInternal(string clientConnectionString, Guid userAccountId)
        {
            // The salt is fixed, so the same account id always derives the same key and therefore
            // the same password for its file.
            byte[] encryptionSalt = Encoding.UTF8.GetBytes("ENCRYPTION_SALT_PLACEHOLDER");
            // The key is derived from the account id's string form and turned into text by
            // EncryptionHelper.
            var password = EncryptionHelper.StringFromKey(EncryptionHelper.DeriveKey(userAccountId.ToString(), encryptionSalt));

            // SqlCE 3.5 uses a max-length of 40 characters
            password = password.Substring(0, 40);

            // Encrypt, Password and MaxDatabaseSize override any values already in the client
            // string; the size is in megabytes for this builder.
            var targetCsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(clientConnectionString) { Encrypt = true, Password = password, MaxDatabaseSize = 4000 };
            return targetCsb.ConnectionString;
        }

        /// <summary>
        /// Handles indexing, verification and repair of the given database.
        /// </summary>
        /// <param name="connectionString">Connection string of the database to maintain.</param>
        /// <param name="userAccountId">User account id, necessary for database encryption.</param>
        /// <param name="option">Optional option that will be used during the repair step.</param>
        /// <returns><c>true</c> if the database could be verified or repaired successfully.</returns>
        internal static bool HandleDatabaseMaintenance(string connectionString, Guid userAccountId, System.Data.SqlServerCe.RepairOption? option = null)
        {
            // Exclusive mode is forced whatever the incoming string says, and the per-account
            // password is applied on top.
            var targetCsb = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(connectionString) { FileMode = "Exclusive" };
            var connectionStringOut = GetConnectionStringInternal(targetCsb.ConnectionString, userAccountId);
            using (var sqlCeEngine = new System.Data.SqlServerCe.SqlCeEngine(connectionStringOut))
            {
                // Verification always runs first; the repair step below only acts on an unverified
                // file.
                var verified = Verify(sqlCeEngine);

                // do a repair
                if (option != null)
                {
                    // With no option given, the method only verifies and returns that result.
                    if (verified)
                    {
                        Logger.Write(LogLevel.Info, string.Format("Skipping requested database repair because of successful verification."));
                    }
                    else
                    {
                        Logger.Write(LogLevel.Info, string.Format("Performing database repair using RepairOption.{0}", option));
                        // Repair gets null as its destination connection string and the chosen
                        // recovery option.
                        sqlCeEngine.Repair(null, option.Value);
                        Logger.Write(LogLevel.Info, string.Format("Repair operation succeeded."));
                        // A second verification decides the result, so a repair that leaves the
                        // file unverifiable still returns false.
                        return Verify(sqlCeEngine);
                    }
                }

                // Also reached when a repair was requested but skipped because the file already
                // verified.
                return verified;
            }
        }

        internal override ModelDeserializer CreateModelDeserializer(DbConnection connection)
        {
            // The cast means this only works with a SqlCe connection; any other connection type
            // throws InvalidCastException.
            return new SqlCompactModelDeserializer((System.Data.SqlServerCe.SqlCeConnection)connection, this.CurrentTransaction);
        }

        internal void AddBlobsToFetchQueue(EntityObject eo, bool download)
        {
            // Entities without blob properties return at once without taking the lock or a
            // connection.
            if (eo.Entity.BinaryBlobProperties.Count() > 0)
            {
                lock (this.DbConnectionLockObject)
                {
                    var connection = this.GetConnection();
                    try
                    {
                        // new blob-fetch system using the Fetch-Queue
                        using (var command = connection.CreateCommand())
                        {
                            // The cast holds because the constructor always hands the base a
                            // SqlCompactDataAdapter.
                            command.CommandText = ((SqlCompactDataAdapter)this.DbDataAdapter).GetAddBlobToFetchQueueCommandText();
                            command.Transaction = this.CurrentTransaction;

                            foreach (var binaryProperty in eo.Entity.BinaryBlobProperties)
                            {
                                // Properties with a null value are skipped, so only set blob
                                // references are queued.
                                var eoValue = eo.GetMember(binaryProperty.Name);
                                if (eoValue != null)
                                {
                                    // All four parameters are created fresh for each property and
                                    // cleared after execution, so one command object serves every
                                    // property.
                                    var parameterElementUuid = command.CreateParameter();
                                    parameterElementUuid.ParameterName = "@ElementUuid";
                                    parameterElementUuid.DbType = DbType.Guid;
                                    parameterElementUuid.Value = eo.Entity.ElementGuid;
                                    command.Parameters.Add(parameterElementUuid);

                                    var parameterPropertyUuid = command.CreateParameter();
                                    parameterPropertyUuid.ParameterName = "@PropertyUuid";
                                    parameterPropertyUuid.DbType = DbType.Guid;
                                    parameterPropertyUuid.Value = binaryProperty.ElementGuid;
                                    command.Parameters.Add(parameterPropertyUuid);

                                    var parameterDirection = command.CreateParameter();
                                    parameterDirection.ParameterName = "@Direction";
                                    parameterDirection.DbType = DbType.StringFixedLength;
                                    parameterDirection.Size = 1;
                                    // One character marks the queue direction: "D" for download,
                                    // "U" for upload.
                                    parameterDirection.Value = download ? "D" : "U";
                                    command.Parameters.Add(parameterDirection);

                                    var parameterBlobUuid = command.CreateParameter();
                                    parameterBlobUuid.ParameterName = "@BlobUuid";
                                    parameterBlobUuid.DbType = DbType.Guid;
                                    // The property value is cast to Guid, so a blob property must
                                    // hold a blob id; any other type throws InvalidCastException.
                                    parameterBlobUuid.Value = (Guid)eoValue;
                                    command.Parameters.Add(parameterBlobUuid);

                                    this.SplitAndExecuteCommandsInTransaction(command);
                                    // Without this the next property would add a second set of
                                    // identically named parameters to the same command.
                                    command.Parameters.Clear();
                                }
                            }
                        }
                    }
                    finally
                    {
                        this.ReleaseConnection();
                    }
                }
            }
        }

        /// <summary>
        /// Reads every queue row for one direction into a list, so the reader and connection are
        /// released before the caller enumerates; an empty queue gives an empty list.
        /// </summary>
        internal IEnumerable<BlobIdentification> GetBlobsFromFetchQueue(bool download)
        {
            var result = new List<BlobIdentification>();
            lock (this.DbConnectionLockObject)
            {
                var connection = this.GetConnection();
                try
                {
                    // new blob-fetch system using the Fetch-Queue
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = ((SqlCompactDataAdapter)this.DbDataAdapter).GetBlobsFromFetchQueueCommandText();
                        command.Transaction = this.CurrentTransaction;
                        DbParameter parameterDirection = command.CreateParameter();
                        parameterDirection.ParameterName = "@Direction";
                        parameterDirection.DbType = DbType.StringFixedLength;
                        parameterDirection.Size = 1;
                        parameterDirection.Value = download ? "D" : "U";
                        command.Parameters.Add(parameterDirection);

                        // The read is wrapped by the client's retry strategy.
                        using (var reader = command.ExecuteReaderWithRetry(this.RetryStrategy))
                        {
                            // Column ordinals are resolved once instead of on every row.
                            var entityIdOrdinal = reader.GetOrdinal("SYS_ElementUuid");
                            var propertyIdOrdinal = reader.GetOrdinal("SYS_PropertyUuid");
                            var blobIdOrdinal = reader.GetOrdinal("SYS_BlobUuid");
                            while (reader.Read())
                            {
                                result.Add(new BlobIdentification
                                {
                                    BlobId = (Guid)reader[blobIdOrdinal],
                                    EntityId = (Guid)reader[entityIdOrdinal],
                                    PropertyId = (Guid)reader[propertyIdOrdinal]
                                });
                            }
                        }
                    }
                }
                finally
                {
                    this.ReleaseConnection();
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes queue rows one blob id at a time for the given direction; an empty sequence runs
        /// no command.
        /// </summary>
        internal void RemoveBlobsFromFetchQueue(bool download, IEnumerable<Guid> blobUuids)
        {
            lock (this.DbConnectionLockObject)
            {
                var connection = this.GetConnection();
                try
                {
                    // new blob-fetch system using the Fetch-Queue
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = ((SqlCompactDataAdapter)this.DbDataAdapter).GetRemoveBlobsFromFetchQueueCommandText();
                        command.Transaction = this.CurrentTransaction;

                        DbParameter parameterDirection = command.CreateParameter();
                        parameterDirection.ParameterName = "@Direction";
                        parameterDirection.DbType = DbType.StringFixedLength;
                        parameterDirection.Size = 1;
                        parameterDirection.Value = download ? "D" : "U";
                        command.Parameters.Add(parameterDirection);

                        // Parameters are created once; the loop below only swaps the blob id
                        // value.
                        var parameterBlobUuid = command.CreateParameter();
                        parameterBlobUuid.ParameterName = "@BlobUuid";
                        parameterBlobUuid.DbType = DbType.Guid;
                        command.Parameters.Add(parameterBlobUuid);

                        foreach (var item in blobUuids)
                        {
                            // Index 1 is the blob id because it was added second, after the
                            // direction parameter.
                            command.Parameters[1].Value = item;
                            this.SplitAndExecuteCommandsInTransaction(command);
                        }
                    }
                }
                finally
                {
                    this.ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Disposes every cached command before dropping the entries and resets both counters to
        /// zero.
        /// </summary>
        internal void ClearCommandCache()
        {
            foreach (var kv in this.commandCache)
            {
                kv.Value.Command.Dispose();
            }

            // Counters restart so StatisticsText reflects only activity after the clear.
            this.commandCacheHits = 0;
            this.commandCacheMisses = 0;

            this.commandCache.Clear();
            Logger.Write(LogLevel.Debug8, "SqlCompactDbClient.ClearCommandCache");
        }

        /// <summary>
        /// Prepares the AST, builds the SQL text that keys the command cache, then, under the
        /// connection lock, fetches or creates the cached command, binds transaction and parameters
        /// and streams the rows into entity objects inside the retry strategy.
        /// </summary>
        internal override async Task<EntityObject[]> SelectAsync(QueryRequest query, Model model, CancellationToken cancellationToken)
        {
            this.SetThreadCulture();

            var isSyncMode = model.IsSyncMode;

            // A missing cache or settings object is replaced with a fresh default for this call
            // only.
            var selectCache = query.Cache ?? SelectCache.CreateInstance();
            var settings = query.Settings ?? new SelectSettings();
            
            this.PrepareAstStatement(
                query.AstStatement,
                query.Parameters,
                model,
                settings);

            // In-memory tasks run before the SQL text is built, outside the connection lock.
            await this.RunInMemoryTasks(query.AstStatement);

            // A culture is only chosen when the model has cultures; otherwise null goes to the
            // statement builder.
            var culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
            // The built SQL text is the cache key, so the same query shape with new parameter
            // values reuses one command.
            var sqlStatement = this.BuildSelectStatement(query.AstStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);

            var sw = Stopwatch.StartNew();
            EntityObject[] result = null;
            lock (this.DbConnectionLockObject)
            {
                var connection = this.GetConnection();
                DbCommand command = null;

                try
                {
                    // Everything inside this delegate runs again on a retry, including the command
                    // lookup and parameter binding.
                    this.RetryStrategy.Execute(
                        () =>
                        {
                            // get command 
                            command = this.FindOrCreateCommand(sqlStatement, connection, false);

                            // Outside a transaction the transaction property is left as
                            // FinishCommand last set it, which is null.
                            if (this.TransactionCount > 0)
                            {
                                // The SqlCompactCommand MUST be reinitialized for each SqlCompact Client, but we know 
                                // that the DbClient is unique for each thread -> it´s save to set it once.
                                command.Transaction = this.CurrentTransaction;
                            }

                            // Parameters go onto the shared cached command; FinishCommand removes
                            // them again so the next user starts empty.
                            this.AddSqlParameters(query.AstStatement.Parameters, command);

                            // Remember SqlCommand, so that the streaming algorithm may use the correct SqlCommand instance to read the data
                            this.GetDataAdapter().SelectCommand = command;

                            // The streaming task is waited on synchronously because the delegate
                            // runs inside the lock.
                            result = StreamFromDatabaseAsync(isSyncMode, settings, query.AstStatement, selectCache, command).Result;
                        },
                        () => "Select",
                        () => "Select"
                    );
                }
                finally
                {
                    // Runs even when retries fail; command may still be null if lookup threw,
                    // which FinishCommand accepts.
                    this.FinishCommand(command);
                    this.ReleaseConnection();
                }
            }

            sw.Stop();
            Logger.Write(LogLevel.Debug8, string.Format("Execute T-SQL query, duration: {0} ms", sw.ElapsedMilliseconds));
            return result;
        }

        /// <summary>
        /// Builds the same SQL text as SelectAsync and caches its command as explicitly prepared,
        /// so PurgeCache never drops it; nothing is executed.
        /// </summary>
        internal override void PrepareQuery(
            AstStatement astStatement,
            Model model,
            IEnumerable<QueryParameter> parameters,
            SelectSettings settings)
        {
            _ = model.IsSyncMode;

            // A null settings argument falls back to the defaults, matching SelectAsync so both
            // build the same cache key.
            settings = settings ?? new SelectSettings();
            this.PrepareAstStatement(
                astStatement,
                parameters,
                model,
                settings);
            // Runs the in-memory tasks synchronously, since this method is not async.
            this.RunInMemoryTasks(astStatement).Wait();
            var culture = model.HasCultures() ? model.GetDesiredCultureOrDefault(Thread.CurrentThread.CurrentCulture) : null;
            var sqlStatement = this.BuildSelectStatement(astStatement, settings.MaxRowCount, settings.WithUpdateLock, culture);

            // If the statement is already cached, the existing entry keeps its original prepared
            // flag.
            lock (this.DbConnectionLockObject)
            {
                var connection = this.GetConnection();
                DbCommand command = null;
                
                try
                {
                    // get command 
                    command = this.FindOrCreateCommand(sqlStatement, connection, true);
                }
                finally
                {
                    // Also purges idle unprepared commands, as every command use does.
                    this.FinishCommand(command);
                    this.ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// With clearCached every cached command is disposed; otherwise only explicitly prepared
        /// ones are, and the statistics counters stay as they are.
        /// </summary>
        internal override void ClearPreparedQueries(bool clearCached = false)
        {
            lock (this.DbConnectionLockObject)
            {
                if (clearCached)
                {
                    foreach (var kv in this.commandCache)
                    {
                        kv.Value.Command.Dispose();
                    }

                    this.commandCache.Clear();
                }
                else
                {
                    // ToArray copies the matches first, because removing from a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    foreach (var kv in this.commandCache
                        .Where(kv => kv.Value.ExplicitPrepared).ToArray())
                    {
                        this.commandCache.Remove(kv.Key);
                        kv.Value.Command.Dispose();
                    }
                }
            }

            Logger.Write(LogLevel.Debug8, "SqlCompactDbClient.ClearPreparedQueries");
        }
        
        /// <summary>
        /// Opens a connection async.
        /// </summary>
        /// <returns>Connection.</returns>
        protected internal override Task<DbConnection> OpenConnectionAsync(CancellationToken cancellationToken)
        {
            // Opens synchronously and returns an already-completed task; the cancellation token is
            // not observed.
            DbConnection connection = this.DbFactory.CreateConnection();
            connection.ConnectionString = this.ConnectionString;
            connection.Open();
            return Task.FromResult(connection);
        }

        /// <summary>
        /// Finds an existing command or creates a new one from the cache.
        /// </summary>
        /// <param name="sqlText">SQL text of the command.</param>
        /// <param name="connection">Connection to the provider.</param>
        /// <returns>Command instance</returns>
        protected override DbCommand FindOrCreateCommand(string sqlText, DbConnection connection)
        {
            // Routes base-class lookups to the overload with explicitPrepare false, so those
            // commands are subject to idle purging.
            return FindOrCreateCommand(sqlText, connection, false);
        }

        /// <summary>
        /// Looks up the exact SQL text; a miss creates a command on the given connection and stores
        /// it with zero hits, a hit bumps its access time and hit count.
        /// </summary>
        protected DbCommand FindOrCreateCommand(string sqlText, DbConnection connection, bool explicitPrepare = false)
        {
            CommandCacheEntry entry = null;
            // The lookup keys on the SQL text, so the connection argument only matters when a new
            // command is created.
            if (!this.commandCache.TryGetValue(sqlText, out entry))
            {
                // not found: create a new command
                var command = connection.CreateCommand();
                command.Connection = connection;
                command.CommandText = sqlText;
                command.CommandType = CommandType.Text;

                entry = new CommandCacheEntry(command, explicitPrepare);
                // Keyed by the command's text, which equals sqlText just assigned above.
                this.commandCache[entry.Command.CommandText] = entry;

                this.commandCacheMisses++;
            }
            else
            {
                // found: just reuse an existing command after updating the last access time and hit counter
                entry.LastAccess = DateTime.Now;
                // The first reuse sets Hits to 1, since new entries start at 0.
                ++entry.Hits;

                this.commandCacheHits++;
            }

            // Callers share this instance, so they must hand it to FinishCommand to clear
            // parameters and transaction.
            return entry.Command;
        }

        /// <summary>
        /// Clean up parameters and other stuff for command.
        /// </summary>
        /// <param name="command">Command</param>
        protected override void FinishCommand(DbCommand command)
        {
            // Null is allowed for callers whose command lookup failed; the purge below still runs.
            if (command != null)
            {
                // Cached commands are reused, so leftover parameters or a stale transaction would
                // leak into the next query.
                command.Parameters.Clear();
                command.Transaction = null;
            }

            // Every finished command use also evicts commands idle for over an hour.
            this.PurgeCache();
        }

        /// <summary>
        /// Gets encrypted connection string for SqlServerCE database.
        /// </summary>
        /// <param name="settings">DB client settings.</param>
        /// <returns>Encrypted connection string.</returns>
        protected override string GetConnectionString(DbClientSettings settings)
        {
            // An empty account id or the skip flag leaves the file unencrypted; the builder
            // round-trip only normalises the string.
            if (settings.UserAccountId == Guid.Empty || settings.SkipDatabaseEncryption)
            {
                return new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString).ToString();
            }

            // Otherwise the per-account password derived in GetConnectionStringInternal is added.
            return GetConnectionStringInternal(new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString).ToString(), settings.UserAccountId);
        }

        /// <summary>
        /// Deletes each garbage blob with its own execution of one reused command; an empty
        /// collection runs nothing.
        /// </summary>
        protected override void DeleteBlobGarbage(DbConnection conn, IEnumerable<BlobGarbageRow> blobGarbageCollection)
        {
            // Uses the base adapter's command text, not the SqlCompact-specific cast used by the
            // fetch-queue methods.
            string garbageBlobCleanupCommand = this.DbDataAdapter.GetGarbageBlobCleanupCommandText();

            using (var command = conn.CreateCommand())
            {
                command.CommandText = garbageBlobCleanupCommand;
                command.CommandType = CommandType.Text;

                // The single Guid parameter is created once and only its value changes per row.
                var parameterBlobGarbage = command.CreateParameter();
                parameterBlobGarbage.ParameterName = "@BlobGarbage";
                parameterBlobGarbage.Direction = ParameterDirection.Input;
                parameterBlobGarbage.DbType = DbType.Guid;
                command.Parameters.Add(parameterBlobGarbage);

                foreach (var entry in blobGarbageCollection)
                {
                    parameterBlobGarbage.Value = entry.BlobUuid;
                    // Each delete runs separately through the retry strategy; no transaction is
                    // assigned to this command here.
                    command.ExecuteNonQueryWithRetry(this.RetryStrategy);
                }
            }
        }

        /// <inheritdoc/>
        [CLSCompliant(false)]
        protected override ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool syncContent)
        {
            // Captured inside the delegate so the error log below can show which command failed.
            string commandText = string.Empty;
            ulong currentVersion = 0;

            // Runs the created command in the current transaction and returns the version passed
            // in, or one less when commandCreator returns null.
            Func<DbConnection, ulong, ulong> lambda = (dbConnection, cv) =>
            {
                using (var command = commandCreator(dbConnection, cv))
                {
                    // A null command executes nothing, and the version is decremented by one
                    // instead.
                    if (command != null)
                    {
                        command.Transaction = this.CurrentTransaction;
                        commandText = command.CommandText;

                        this.SplitAndExecuteCommandsInTransaction(command);
                    }
                    else
                    {
                        // we do not support this operation
                        // but we handle it so that the code is reusable
                        cv--;
                    } 

                    // The returned version only matters in the syncContent path; otherwise it is
                    // discarded.
                    return cv;
                }
            };

            // The whole operation, version read, command and version write, runs under the lock
            // inside one internal transaction.
            lock (this.DbConnectionLockObject)
            {
                var connection = this.GetConnection();
                try
                {
                    this.BeginTransactionInternal();

                    try
                    {
                        // With syncContent, for example, stored version 42 and a null command
                        // write back and return 41; an executed command writes back 42 unchanged.
                        if (syncContent)
                        {
                            // Read inside the transaction so the version and the command see the
                            // same state.
                            currentVersion = this.GetCurrentVersion(connection, this.CurrentTransaction);

                            currentVersion = lambda(connection, currentVersion);
                            // Written before commit, so a failure rolls back the version along
                            // with the command.
                            this.SetCurrentVersion(currentVersion, connection, this.CurrentTransaction);
                        }
                        else
                        {
                            // Without syncContent no version is read or written and the method
                            // returns 0.
                            lambda(connection, currentVersion);
                        }

                        this.TryCommitTransactionInternal();
                    }
                    catch (Exception ex)
                    {
                        // Any failure rolls back, logs message, stack trace and the last command
                        // text, and rethrows.
                        this.TryRollbackTransactionInternal();
                        Logger.Write(
                            LogLevel.Error,
                            string.Format(
                                "{0}\n\nStackTrace:{1}\n\nCommandText:{2}",
                                ex.Message,
                                ex.StackTrace,
                                commandText));
                        throw;
                    }
                }
                finally
                {
                    this.ReleaseConnection();
                }
            }

            // Holds the version written in the syncContent path, or 0 otherwise.
            return currentVersion;
        }

        /// <summary>
        /// Runs the engine's default verification, logs a readable status and returns the raw
        /// result.
        /// </summary>
        private static bool Verify(System.Data.SqlServerCe.SqlCeEngine engine)
        {
            Logger.Write(LogLevel.Info, "Performing verification of local database.");
            // Uses the parameterless Verify, unlike the enhanced checks in CreateInternal.
            var engineVerification = engine.Verify();
            var status = "Database corrupt or not exclusively accessible";
            if (engineVerification)
            {
                status = "Database ok";
            }

            // A false result is reported as corrupt or not exclusively accessible, since the check
            // cannot tell these apart.
            Logger.Write(LogLevel.Info, "Local database verification result: {0}.", new object[] { status });
            return engineVerification;
        }

        private void PurgeCache()
        {
            // Here we have to deal with the issue, that SqlCeCommand-Objects must not be kept around
            // for a log period  -  use remove those cached SqlCeCommands after a certain time of inactivity
            //
            // hint: http://msdn.microsoft.com/en-us/library/ff683608(v=vs.110).aspx 
            // "Do not define unnecessary SqlCeCommand objects. Use the same SqlCeCommand object for multiple queries that are not returning result sets.
            // The system tables differ between SQL Server Compact 3.5 and SQL Server Compact 4.0. When an application is upgraded to SQL Server"
            lock (this.DbConnectionLockObject)
            {
                // One timestamp is used for all entries so the comparison is consistent across the
                // loop.
                var now = DateTime.Now;
                // Entries idle longer than one hour are evicted: last used 61 minutes ago is
                // removed, 59 minutes ago is kept.
                var holdDuration = TimeSpan.FromHours(1.0);
                // Explicitly prepared commands are exempt; only ClearPreparedQueries or
                // ClearCommandCache removes them.
                var toRemove = this.commandCache.Where(kv => !kv.Value.ExplicitPrepared
                    && now.Subtract(kv.Value.LastAccess) > holdDuration).ToArray();

                // Iterates a copied array, so removing from the dictionary during the loop is
                // allowed.
                for (var i = 0; i < toRemove.Length; ++i)
                {
                    var kv = toRemove[i];
                    // The message is built lazily and the SQL text cut to its first 500
                    // characters.
                    Logger.Write(
                        LogLevel.Debug8,
                        () => $"SqlCompactDbClient.PurgeCache: {kv.Value.LastAccess} {kv.Value.Hits} {kv.Value.Command.CommandText.Substring(0, Math.Min(500, kv.Value.Command.CommandText.Length))}");
                    // Disposed before removal so no cached command is dropped undisposed.
                    kv.Value.Command.Dispose();
                    this.commandCache.Remove(kv.Key);
                }
            }
        }

        /// <summary>
        /// Holds a cached command with its last access time, hit count and whether it was
        /// explicitly prepared.
        /// </summary>
        private class CommandCacheEntry
        {
            public CommandCacheEntry(DbCommand command, bool explicitPrepare)
            {
                this.Command = command;
                this.LastAccess = DateTime.Now;
                // Starts at zero, so Hits counts reuses, not creations.
                this.Hits = 0;
                this.ExplicitPrepared = explicitPrepare;
            }

            public DbCommand Command { get; set; }

            public DateTime LastAccess { get; set; }

            public int Hits { get; set; }

            /// <summary>
            /// Fixed at creation; a later prepare of the same SQL text does not change it.
            /// </summary>
            public bool ExplicitPrepared { get; private set; }
        }
    }
}
