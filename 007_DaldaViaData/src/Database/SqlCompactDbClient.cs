/*
 * Runs queries, schema operations and blob fetch-queue bookkeeping against a SQL Server Compact
 * database file through the shared DbClient base. Each database call here takes
 * DbConnectionLockObject, gets the connection with GetConnection and hands it back with
 * ReleaseConnection in a finally block. Select statements become DbCommand objects cached per
 * exact SQL text in commandCache. After each use, FinishCommand strips a command's parameters and
 * transaction so it can be reused, then calls PurgeCache to drop unprepared entries that have been
 * idle for more than an hour. Connection strings for a user account are encrypted with a password
 * derived from that account id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Common.Database;
using DaldaVia.Data.Database;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Implementation of <see cref="DbClient"/> for Sql Server Compact Version 4/7/8.
    /// </summary>
    public sealed class SqlCompactDbClient : DbClient
    {
        /// <summary>
        /// Cached commands keyed by their full SQL text. FindOrCreateCommand, PurgeCache,
        /// ClearCommandCache and ClearPreparedQueries share it, and whichever of them removes an
        /// entry disposes its command.
        /// </summary>
        private Dictionary<string, CommandCacheEntry> commandCache = new Dictionary<string, CommandCacheEntry>();
        /// <summary>
        /// Reported by StatisticsText; FindOrCreateCommand increments one of the two counters per
        /// lookup, and only ClearCommandCache resets them.
        /// </summary>
        private long commandCacheHits;
        private long commandCacheMisses;

        /// <summary>
        /// Initializes a new <see cref="DbClient"/> instance for SQL Compact Edition.
        /// </summary>
        /// <param name="settings">The database client settings to use for connection handling.</param>
        /// <param name="tenantSchema">The optional tenant schema name.</param>
        internal SqlCompactDbClient(DbClientSettings settings, string tenantSchema)
            : base(
                settings,
                DbProviderFactories.GetFactory("System.Data.SqlServerCe.4.0"),
                new SqlCompactDataAdapter(tenantSchema),
                skipBlobGarbageCollection: true)
        {
            // The configured connection string is parsed once here to fix whether the file is
            // opened exclusively; SkipBlobGarbageCollection reports this flag instead of the
            // constant passed to the base constructor.
            var connectionStringBuilder = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString);
            // The test is an exact, case-sensitive string match on the FileMode value.
            IsExclusiveMode = connectionStringBuilder.FileMode == "Exclusive";
        }

        // not supported by Sql CE
        /// <summary>Returns <c>false</c>.</summary>
        public override bool SupportsTableValuedParameters => false;

        // not supported by Sql CE
        /// <summary>Returns <c>false</c>.</summary>
        public override bool SupportsNoCheckConstraint => false;

        // used for unit tests
        internal override string StatisticsText
        {
            get
            {
                return
                    $"CommandCache: {commandCacheHits} Hits, {commandCacheMisses} Misses";
            }
        }

        // used for unit tests, to be called for debugging purpose
        internal override string StatisticsTextWithQueries
        {
            get
            {
                var logtext = new StringBuilder();
                // Writes one block per cached command: its hit count and last access time, the SQL
                // text, then a separator line.
                foreach (var commandEntry in commandCache)
                {
                    logtext.AppendLine(
                        $"=== Entry with {commandEntry.Value.Hits} Hits, last Accessed: {commandEntry.Value.LastAccess}");
                    logtext.AppendLine(commandEntry.Key);
                    logtext.AppendLine("=========================");
                }
                return logtext.ToString();
            }
        }

        /// <summary>
        /// Returns <c>true</c> if the <see cref="DbClient"/>s file has or must be opened in exclusive mode.
        /// </summary>
        protected override bool SkipBlobGarbageCollection => IsExclusiveMode;

        /// <summary>
        /// Set only in the constructor; true only when the connection string's FileMode is
        /// "Exclusive".
        /// </summary>
        private bool IsExclusiveMode { get; set; }

        /// <summary>
        /// Provides a static factory method for creating the database file as well as schema/tables.
        /// This method does not require an active connection.
        /// </summary>
        /// <param name="connectionString">The database connection string.</param>
        /// <param name="userAccountId">The user account Id.</param>
        public static void CreateDatabase(string connectionString, Guid userAccountId)
        {
            using (var engine = new SqlCeEngine())
            {
                // GetConnectionString adds encryption and the derived password, so a file created
                // here is always encrypted for this account, whatever
                // DbClientSettings.SkipDatabaseEncryption says.
                engine.LocalConnectionString = GetConnectionString(connectionString, userAccountId);
                engine.CreateDatabase();
            }
        }

        /// <summary>
        /// Gets the path to the database.
        /// </summary>
        /// <returns>The path excluding the file name.</returns>
        public string GetDatabasePath()
        {
            return GetDatabasePathFromConnectionString(ConnectionString);
        }

        /// <summary>
        /// Returns the directory of the file named after "Data Source=". It returns an empty string
        /// when the input is null or empty, lacks that key, or has an empty value. Example: "Data
        /// Source=\"C:\\data\\local.sdf\";Max Database Size=4000" gives the text between the key
        /// and the first ';'. The quotes are removed and the result is "C:\\data". Path.GetFullPath
        /// resolves a relative file name against the process's current directory.
        /// </summary>
        internal static string GetDatabasePathFromConnectionString(string connectionString)
        {
            string path = string.Empty;

            // Extract the datasource element from connection string
            if (!string.IsNullOrEmpty(connectionString))
            {
                // The ordinal search is case-sensitive, so a key spelled "data source=" is not
                // found and the method returns an empty string.
                int start = connectionString.IndexOf("Data Source=", StringComparison.Ordinal);
                if (start >= 0)
                {
                    start += "Data Source=".Length;
                    int end = connectionString.IndexOf(';', start);
                    // When Data Source is the last entry and has no trailing ';', its value runs
                    // to the end of the string.
                    if (end == -1)
                    {
                        end = connectionString.Length;
                    }

                    if (end > start)
                    {
                        // Path is the directory name of the data source file
                        path = Path.GetDirectoryName(Path.GetFullPath(connectionString.Substring(start, end - start).Replace("\"", string.Empty)));
                    }
                }
            }

            return path;
        }

        /// <summary>
        /// Adds encryption, a password and a size limit to the given connection string and keeps
        /// its other settings. The password is the string form of a key derived from the account
        /// id, cut to its first 40 characters. CreateDatabase, HandleDatabaseMaintenance and the
        /// instance GetConnectionString all build their strings through this method, so a file
        /// created by one of them can be opened by the others.
        /// </summary>
        internal static string GetConnectionString(string connectionString, Guid userAccountId)
        {
            byte[] salt = new byte[32];
            string password = Common.EncryptionHelper.StringFromKey(Common.EncryptionHelper.DeriveKey(userAccountId.ToString(), salt)).Substring(0, 40);
            System.Data.SqlServerCe.SqlCeConnectionStringBuilder connectionStringBuilder = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(connectionString)
            {
                Encrypt = true,
                Password = password,
                MaxDatabaseSize = 4000
            };
            return connectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// Opens the file exclusively and verifies it. It repairs the file only when a repair
        /// option is given and verification failed, and returns the verification outcome after any
        /// repair. Without an option it only verifies. With an option and a healthy file, it logs
        /// that the repair was skipped and returns true.
        /// </summary>
        internal static bool HandleDatabaseMaintenance(string connectionString, Guid userAccountId, RepairOption? option = null)
        {
            // Create connection to get exclusive access
            var connectionStringBuilder = new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(connectionString) { FileMode = "Exclusive" };
            // Exclusive file mode is set first, and the encrypted connection string is derived
            // from that result, so the engine opens the file exclusively with the account's
            // password.
            connectionString = GetConnectionString(connectionStringBuilder.ConnectionString, userAccountId);
            using (var engine = new SqlCeEngine(connectionString))
            {
                var verifyResult = Verify(engine);
                if (option != null)
                {
                    if (verifyResult)
                    {
                        Logger.Write(LogLevel.Note, "Skipping requested database repair because of successful verification.");
                    }
                    else
                    {
                        Logger.Write(LogLevel.Note, "Performing database repair using RepairOption.{0}", option.ToString());
                        engine.Repair(null, option.Value);
                        Logger.Write(LogLevel.Note, "Repair operation succeeded.");
                        // Verifies a second time so the caller learns whether the repair left a
                        // usable database.
                        return Verify(engine);
                    }
                }

                return verifyResult;
            }
        }

        internal override ModelDeserializer CreateModelDeserializer(DbConnection connection)
        {
            // Hands the deserializer the transaction currently open on this client, if any, along
            // with the connection.
            return new SqlCompactModelDeserializer((SqlCeConnection)connection, CurrentTransaction);
        }

        /// <summary>
        /// Queues one row per blob property of the entity that has a non-null value, marked "D" for
        /// download or "U" for upload. Each value is cast to Guid before it is sent, so it must
        /// hold a blob id.
        /// </summary>
        internal void AddBlobsToFetchQueue(EntityObject eo, bool download)
        {
            // Entities without blob properties return before the connection lock is taken.
            if (eo.Entity.BinaryBlobProperties.Count() <= 0)
            {
                return;
            }

            lock (DbConnectionLockObject)
            {
                DbConnection conn = GetConnection();
                try
                {
                    string commandText = ((SqlCompactDataAdapter)DbDataAdapter).GetAddBlobToFetchQueueCommandText();
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        cmd.Transaction = CurrentTransaction;
                        // Runs one execution per property on the same command object. Parameters
                        // are added afresh for each property and cleared after execution, so the
                        // next pass does not add duplicate parameter names.
                        foreach (var binaryPropertyInfo in eo.Entity.BinaryBlobProperties)
                        {
                            var value = eo.GetMember(binaryPropertyInfo.Name);
                            if (value != null)
                            {
                                DbParameter param = cmd.CreateParameter();
                                param.ParameterName = "@ElementUuid";
                                param.DbType = DbType.Guid;
                                param.Value = eo.Entity.ElementGuid;
                                cmd.Parameters.Add(param);

                                param = cmd.CreateParameter();
                                param.ParameterName = "@PropertyUuid";
                                param.DbType = DbType.Guid;
                                param.Value = binaryPropertyInfo.ElementGuid;
                                cmd.Parameters.Add(param);

                                param = cmd.CreateParameter();
                                param.ParameterName = "@Direction";
                                param.DbType = DbType.StringFixedLength;
                                param.Size = 1;
                                param.Value = download ? "D" : "U";
                                cmd.Parameters.Add(param);

                                param = cmd.CreateParameter();
                                param.ParameterName = "@BlobUuid";
                                param.DbType = DbType.Guid;
                                param.Value = (Guid)value;
                                cmd.Parameters.Add(param);

                                // Runs inside CurrentTransaction when one is open, like the other
                                // queue methods.
                                SplitAndExecuteCommandsInTransaction(cmd);
                                cmd.Parameters.Clear();
                            }
                        }
                    }
                }
                finally
                {
                    // Paired with GetConnection on every path, including exceptions thrown by
                    // SplitAndExecuteCommandsInTransaction.
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Reads all queued blob entries for one direction into a list. The list is filled
        /// completely before the reader and connection are released, so callers never enumerate
        /// over an open reader. An empty queue gives an empty list.
        /// </summary>
        internal IEnumerable<BlobIdentification> GetBlobsFromFetchQueue(bool download)
        {
            List<BlobIdentification> result = new List<BlobIdentification>();
            lock (DbConnectionLockObject)
            {
                DbConnection conn = GetConnection();
                try
                {
                    string commandText = ((SqlCompactDataAdapter)DbDataAdapter).GetBlobsFromFetchQueueCommandText();
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        cmd.Transaction = CurrentTransaction;
                        DbParameter param = cmd.CreateParameter();
                        param.ParameterName = "@Direction";
                        param.DbType = DbType.StringFixedLength;
                        param.Size = 1;
                        param.Value = download ? "D" : "U";
                        cmd.Parameters.Add(param);
                        using (var reader = cmd.ExecuteReaderWithRetry(RetryStrategy))
                        {
                            // Column ordinals are looked up once before the loop rather than once
                            // per row.
                            int ordinalElementUuid = reader.GetOrdinal("SYS_ElementUuid");
                            int ordinalPropertyUuid = reader.GetOrdinal("SYS_PropertyUuid");
                            int ordinalBlobUuid = reader.GetOrdinal("SYS_BlobUuid");
                            while (reader.Read())
                            {
                                // The casts require all three columns to hold non-null Guid
                                // values.
                                result.Add(new BlobIdentification { BlobId = (Guid)reader[ordinalBlobUuid], EntityId = (Guid)reader[ordinalElementUuid], PropertyId = (Guid)reader[ordinalPropertyUuid] });
                            }
                        }
                    }
                    return result;
                }
                finally
                {
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// Deletes queued entries for one direction, executing the command once per blob id. An
        /// empty sequence executes nothing but still takes the lock and the connection.
        /// </summary>
        internal void RemoveBlobsFromFetchQueue(bool download, IEnumerable<Guid> blobUuids)
        {
            lock (DbConnectionLockObject)
            {
                DbConnection conn = GetConnection();
                try
                {
                    string commandText = ((SqlCompactDataAdapter)DbDataAdapter).GetRemoveBlobsFromFetchQueueCommandText();
                    using (DbCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = commandText;
                        cmd.Transaction = CurrentTransaction;
                        DbParameter param = cmd.CreateParameter();
                        param.ParameterName = "@Direction";
                        param.DbType = DbType.StringFixedLength;
                        param.Size = 1;
                        param.Value = download ? "D" : "U";
                        cmd.Parameters.Add(param);

                        // @BlobUuid is created without a value. It is the second parameter added,
                        // so the loop sets it by index 1 before each execution while @Direction
                        // stays fixed.
                        param = cmd.CreateParameter();
                        param.ParameterName = "@BlobUuid";
                        param.DbType = DbType.Guid;
                        cmd.Parameters.Add(param);

                        foreach (Guid g in blobUuids)
                        {
                            cmd.Parameters[1].Value = g;
                            SplitAndExecuteCommandsInTransaction(cmd);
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
        /// Wraps SqlCeEngine.Verify with log lines before and after, so each maintenance run leaves
        /// a trace of its outcome.
        /// </summary>
        private static bool Verify(SqlCeEngine engine)
        {
            Logger.Write(LogLevel.Note, "Performing verification of local database.");
            var verifyResult = engine.Verify();
            string verifyResultString = "Database corrupt or not exclusively accessible";
            if (verifyResult)
            {
                verifyResultString = "Database ok";
            }
            Logger.Write(LogLevel.Note, "Local database verification result: {0}.", verifyResultString);
            return verifyResult;
        }

        /// <summary><inheritdoc/></summary>
        internal void ClearCommandCache()
        {
            // Disposes every cached command, including explicitly prepared ones, before the
            // dictionary is emptied; the hit and miss counters start over from zero.
            foreach (var commandEntry in commandCache)
            {
                commandEntry.Value.Command.Dispose();
            }

            commandCacheHits = 0;
            commandCacheMisses = 0;

            commandCache.Clear();
            Logger.Write(LogLevel.Verbose, "SqlCompactDbClient.ClearCommandCache");
        }

        /// <summary>
        /// Turns the query AST into SQL and runs it on the shared connection through a cached
        /// command. The in-memory tasks are awaited before the lock is taken. Everything after that
        /// runs synchronously under DbConnectionLockObject, including streaming the rows, which
        /// blocks on StreamFromDatabaseAsync through .Result. The logged duration includes time
        /// spent waiting for the lock as well as execution.
        /// </summary>
        internal override async Task<EntityObject[]> SelectAsync(
            QueryRequest query,
            Model model,
            CancellationToken cancellationToken)
        {
            SetThreadCulture();

            bool isSyncMode = model.IsSyncMode;

            // A missing cache or settings object falls back to a fresh SelectCache and default
            // SelectSettings.
            var queryCache = query.Cache ?? SelectCache.CreateInstance();
            var querySettings = query.Settings ?? new SelectSettings();

            PrepareAstStatement(query.AstStatement, query.Parameters, model, querySettings);
            await RunInMemoryTasks(query.AstStatement);

            // When the model has cultures, the thread's current culture is mapped to a desired or
            // default one and passed to statement generation; otherwise null is passed.
            var currentCulture = model.HasCultures() ? model.GetDesiredCultureOrDefault(System.Threading.Thread.CurrentThread.CurrentCulture) : null;
            var sql = BuildSelectStatement(query.AstStatement, querySettings.MaxRowCount, querySettings.WithUpdateLock, currentCulture);

            Stopwatch sw = Stopwatch.StartNew();
            {
                EntityObject[] resultEntities = null;
                lock (DbConnectionLockObject)
                {
                    DbConnection connection = GetConnection();
                    DbCommand command = null;
                    try
                    {
                        // The whole lambda is the retried unit: command lookup, parameter binding
                        // and streaming all run inside RetryStrategy.Execute.
                        RetryStrategy.Execute(
                            () =>
                            {
                                // Identical SQL text returns the same cached command, so a
                                // statement built twice reuses one command object.
                                command = FindOrCreateCommand(sql, connection, false);
                                // The transaction is attached only while one is open; otherwise
                                // the cached command keeps the null transaction that FinishCommand
                                // left on it.
                                if (TransactionCount > 0)
                                {
                                    command.Transaction = CurrentTransaction;
                                }

                                AddSqlParameters(query.AstStatement.Parameters, command);

                                GetDataAdapter().SelectCommand = command;

                                resultEntities = StreamFromDatabaseAsync(
                                    isSyncMode,
                                    querySettings,
                                    query.AstStatement,
                                    queryCache,
                                    command)
                                    .Result;
                            },
                            () => "Select",
                            () => "Select");
                    }
                    finally
                    {
                        // Clears parameters and the transaction from the cached command so the
                        // next caller starts clean, then purges stale entries. This runs even when
                        // the command was never created.
                        FinishCommand(command);
                        ReleaseConnection();
                    }
                }
                sw.Stop();
                Logger.Write(LogLevel.Verbose, string.Format("Execute T-SQL query, duration: {0} ms", sw.ElapsedMilliseconds));

                return resultEntities;
            }
        }

        /// <summary>
        /// Builds the same SQL as SelectAsync and stores its command in the cache marked as
        /// explicitly prepared, so PurgeCache does not remove it; nothing is executed. If that SQL
        /// text is already cached from an earlier select, the existing entry is returned unchanged
        /// and keeps its earlier prepared flag.
        /// </summary>
        internal override void PrepareQuery(
            AstStatement astStatement,
            Model model,
            IEnumerable<QueryParameter> parameters,
            SelectSettings settings)
        {
            var isSyncMode = model.IsSyncMode;

            var querySettings = settings ?? new SelectSettings();

            PrepareAstStatement(astStatement, parameters, model, querySettings);
            // Blocks on the in-memory tasks because this method is synchronous.
            RunInMemoryTasks(astStatement).Wait();

            var currentCulture = model.HasCultures() ? model.GetDesiredCultureOrDefault(System.Threading.Thread.CurrentThread.CurrentCulture) : null;
            var sql = BuildSelectStatement(astStatement, querySettings.MaxRowCount, querySettings.WithUpdateLock, currentCulture);

            lock (DbConnectionLockObject)
            {
                DbConnection connection = GetConnection();
                DbCommand command = null;
                try
                {
                    command = FindOrCreateCommand(sql, connection, true);
                }
                finally
                {
                    FinishCommand(command);
                    ReleaseConnection();
                }
            }
        }

        /// <summary>
        /// With clearCached false, only explicitly prepared commands are removed and disposed. With
        /// true, every cached command is disposed and the cache is emptied. Unlike
        /// ClearCommandCache, this keeps the hit and miss counters and does its work under the
        /// connection lock.
        /// </summary>
        internal override void ClearPreparedQueries(bool clearCached = false)
        {
            lock (DbConnectionLockObject)
            {
                if (clearCached)
                {
                    foreach (var commandEntry in commandCache)
                    {
                        commandEntry.Value.Command.Dispose();
                    }

                    commandCache.Clear();
                }
                else
                {
                    // ToArray copies the matches first, so removing entries from the dictionary
                    // does not disturb the enumeration.
                    foreach (var commandEntry in commandCache.Where(kv => kv.Value.ExplicitPrepared).ToArray())
                    {
                        commandCache.Remove(commandEntry.Key);
                        commandEntry.Value.Command.Dispose();
                    }
                }
            }

            Logger.Write(LogLevel.Verbose, "SqlCompactDbClient.ClearPreparedQueries");
        }

        /// <summary><inheritdoc/></summary>
        protected internal override Task<DbConnection> OpenConnectionAsync(CancellationToken cancellationToken)
        {
            // Opens synchronously and returns an already completed task. A connection that fails
            // to open is disposed before the exception is rethrown.
            DbConnection connection = (System.Data.SqlServerCe.SqlCeConnection)DbFactory.CreateConnection();
            try
            {
                connection.ConnectionString = ConnectionString;
                connection.Open();
            }
            catch
            {
                connection.Dispose();
                throw;
            }
            return Task.FromResult(connection);
        }

        /// <summary><inheritdoc/></summary>
        protected override DbCommand FindOrCreateCommand(string sqlText, DbConnection connection)
        {
            return FindOrCreateCommand(sqlText, connection, false);
        }

        /// <summary>
        /// Finds or creates a new <see cref="DbCommand"/> instance based on provided SQL text.
        /// </summary>
        /// <param name="sqlText">The SQL statement to use for the <see cref="DbCommand"/>.</param>
        /// <param name="connection">The <see cref="DbConnection"/> to associate the <see cref="DbCommand"/> with.</param>
        /// <param name="explicitPrepare">Marks entry to be kept in cache until explicit removal.</param>
        /// <returns>A new <see cref="DbCommand"/> instance.</returns>
        protected DbCommand FindOrCreateCommand(string sqlText, DbConnection connection, bool explicitPrepare = false)
        {
            // Looks up by exact SQL text: a different parameter value reuses the entry, but any
            // change in the SQL string creates a new one. Example: running one statement three
            // times gives one miss and two hits, leaving the entry's Hits at 2.
            CommandCacheEntry entry = null;
            if (!commandCache.TryGetValue(sqlText, out entry))
            {
                // On a miss, the command is created on the given connection and handed to the
                // cache, which disposes it on purge or clear.
                DbCommand command = connection.CreateCommand();
                command.Connection = connection;
                command.CommandText = sqlText;
                command.CommandType = CommandType.Text;
                entry = new CommandCacheEntry(command, explicitPrepare);
                commandCache[entry.Command.CommandText] = entry;
                commandCacheMisses++;
            }
            else
            {
                // Only a hit refreshes LastAccess; a new entry gets its time from the
                // CommandCacheEntry constructor.
                entry.LastAccess = DateTime.Now;
                entry.Hits++;
                commandCacheHits++;
            }

            return entry.Command;
        }

        /// <summary><inheritdoc/></summary>
        protected override void FinishCommand(DbCommand command)
        {
            // The null check lets callers pass their command variable from a finally block even
            // when creation failed.
            if (command != null)
            {
                command.Parameters.Clear();
                command.Transaction = null;
            }

            // Purging after every finished command keeps stale entries from piling up without a
            // separate timer.
            PurgeCache();
        }

        /// <summary><inheritdoc/></summary>
        protected override string GetConnectionString(DbClientSettings settings)
        {
            // Uses the plain connection string when there is no account id or encryption is
            // switched off. Otherwise the account-derived password and encryption are added.
            if (settings.UserAccountId == Guid.Empty || settings.SkipDatabaseEncryption)
            {
                return new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString).ToString();
            }
            else
            {
                return GetConnectionString(new System.Data.SqlServerCe.SqlCeConnectionStringBuilder(settings.ConnectionString).ToString(), settings.UserAccountId);
            }
        }

        /// <summary><inheritdoc/></summary>
        protected override void DeleteBlobGarbage(DbConnection conn, IEnumerable<BlobGarbageRow> blobGarbageCollection)
        {
            // Binds one parameter and executes the command once per garbage row, because this
            // client reports no table-valued parameter support. An empty collection runs nothing.
            var cleanupGarbageBlobsCommandText = DbDataAdapter.GetGarbageBlobCleanupCommandText();
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = cleanupGarbageBlobsCommandText;
                cmd.CommandType = CommandType.Text;
                DbParameter param = cmd.CreateParameter();
                param.ParameterName = "@BlobGarbage";
                param.Direction = ParameterDirection.Input;
                param.DbType = System.Data.DbType.Guid;
                cmd.Parameters.Add(param);
                foreach (BlobGarbageRow row in blobGarbageCollection)
                {
                    param.Value = row.BlobUuid;
                    cmd.ExecuteNonQueryWithRetry(RetryStrategy);
                }
            }
        }

        /// <summary><inheritdoc/></summary>
        [CLSCompliant(false)]
        protected override ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool syncContent)
        {
            // Holds the text of the last command sent, so the error log can show it.
            string currentCommandText = string.Empty;
            ulong currentVersion = 0;

            // Builds the command for the given version and runs it inside the current transaction.
            // When commandCreator returns null, the version is decremented: with version 5 the
            // executor returns 4.
            Func<DbConnection, ulong, ulong> commandExecutor =
                (dbConnection, newVersion) =>
                {
                    using (DbCommand command = commandCreator(dbConnection, newVersion))
                    {
                        if (command != null)
                        {
                            command.Transaction = CurrentTransaction;

                            currentCommandText = command.CommandText;
                            SplitAndExecuteCommandsInTransaction(command);
                        }
                        else
                        {
                            newVersion--;
                        }

                        return newVersion;
                    }
                };

            lock (DbConnectionLockObject)
            {
                DbConnection conn = GetConnection();

                try
                {
                    // The operation runs in its own transaction. It is committed on success; on
                    // any exception it is rolled back, logged with the last command text, and the
                    // exception is rethrown.
                    BeginTransactionInternal();
                    try
                    {
                        // For content syncs, the stored version is read, passed to the command,
                        // and the value returned by the executor is written back in the same
                        // transaction. Otherwise version 0 is passed, nothing is stored and 0 is
                        // returned.
                        if (syncContent)
                        {
                            currentVersion = GetCurrentVersion(conn, CurrentTransaction);
                            currentVersion = commandExecutor(conn, currentVersion);
                            SetCurrentVersion(currentVersion, conn, CurrentTransaction);
                        }
                        else
                        {
                            commandExecutor(conn, currentVersion);
                        }

                        TryCommitTransactionInternal();
                    }
                    catch (Exception exception)
                    {
                        TryRollbackTransactionInternal();
                        Logger.Write(LogLevel.Error, $"{exception.Message}\n\nStackTrace:{exception.StackTrace}\n\nCommandText:{currentCommandText}");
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
        /// Removes cache entries that are not explicitly prepared and were last used more than one
        /// hour ago, disposing each command. Example: an entry last used at 10:00 is removed by a
        /// purge at 11:01 but kept at 10:59. FinishCommand is called from code that already holds
        /// DbConnectionLockObject; the C# lock is re-entrant for the same thread, so taking it
        /// again here does not block.
        /// </summary>
        private void PurgeCache()
        {
            lock (DbConnectionLockObject)
            {
                var currentTime = DateTime.Now;
                var oneHour = TimeSpan.FromHours(1);

                // Purge entries that were not explicitly prepared and not accessed within an hour.
                var purgeList = commandCache.Where(kv => !kv.Value.ExplicitPrepared && currentTime.Subtract(kv.Value.LastAccess) > oneHour).ToArray();
                foreach (var entry in purgeList)
                {
                    // The message is passed as a delegate, and the SQL text in it is cut to at
                    // most 500 characters.
                    Logger.Write(LogLevel.Verbose, () => $"SqlCompactDbClient.PurgeCache: {entry.Value.LastAccess} {entry.Value.Hits} {entry.Value.Command.CommandText.Substring(0, Math.Min(500, entry.Value.Command.CommandText.Length))}");
                    entry.Value.Command.Dispose();
                    commandCache.Remove(entry.Key);
                }
            }
        }

        /// <summary>
        /// Tracks one cached command: when it was last used, how often it was reused after
        /// creation, and whether PrepareQuery created it, which exempts it from PurgeCache.
        /// </summary>
        private class CommandCacheEntry
        {
            public CommandCacheEntry(DbCommand command, bool explicitPrepare)
            {
                Command = command;
                LastAccess = DateTime.Now;
                // Counts reuses only, so the lookup that creates the entry leaves it at 0.
                Hits = 0;
                ExplicitPrepared = explicitPrepare;
            }

            public DbCommand Command { get; set; }

            public DateTime LastAccess { get; set; }

            public int Hits { get; set; }

            public bool ExplicitPrepared { get; private set; }
        }
    }
}
