/*
 * Runs data-layer operations against SQL Server through the shared DbClient base. Commands are not
 * cached: each one is created fresh and disposed by FinishCommand. Schema and content operations
 * are wrapped in a server-side template, and its single scalar result is read as the new version.
 * Blob garbage is removed in a single call with a table-valued parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.Common.Database;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.Database.StringTemplates;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Stream.Services;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Implementation of <see cref="DbClient"/> for Sql Server Express/Standard.
    /// </summary>
    public sealed class SqlDbClient : DbClient
    {
        /// <summary>
        /// Initializes a new <see cref="SqlDbClient"/> instance.
        /// </summary>
        /// <param name="settings">The database client settings to use for connection handling.</param>
        /// <param name="tenantSchema">The optional tenant schema name.</param>
        internal SqlDbClient(DbClientSettings settings, string tenantSchema)
            : base(settings, DbProviderFactories.GetFactory("System.Data.SqlClient"), new SqlDataAdapter(tenantSchema), false)
        {
        }

        /// <summary>
        /// Gets a value specifying whether Table Valued Parameters are supported by database connection.
        /// </summary>
        public override bool SupportsTableValuedParameters => HasBatchInstalled(SystemComponentUuids.TableValuedParameterTypes);

        /// <summary>Returns <c>true</c>.</summary>
        public override bool SupportsNoCheckConstraint => true;

        // used for unit tests
        internal override string StatisticsText => "SQL Server Connection, no statistics available.";

        // used for unit tests, to be called for debugging purpose
        internal override string StatisticsTextWithQueries => "SQL Server Connection, no statistics available.";

        /// <summary>
        /// The deserializer is bound to the tenant schema and to the transaction currently open on
        /// this client, if any.
        /// </summary>
        internal override ModelDeserializer CreateModelDeserializer(DbConnection connection)
        {
            return new SqlModelDeserializer(TenantSchema, (SqlConnection)connection, CurrentTransaction);
        }

        /// <summary><inheritdoc/></summary>
        protected internal override async Task<DbConnection> OpenConnectionAsync(CancellationToken cancellationToken)
        {
            // The open is awaited and honours the cancellation token.
            var conn = (SqlConnection)DbFactory.CreateConnection();
            conn.ConnectionString = ConnectionString;
            await conn.OpenAsync(cancellationToken);
            return conn;
        }

        /// <summary><inheritdoc/></summary>
        [CLSCompliant(false)]
        protected override ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool syncContent)
        {
            // Creates the command with version 0, rewrites it into the server template and
            // executes it once as a scalar. No transaction is begun here; the template is only
            // told whether one already exists. A null command leaves the result at 0.
            ulong currentVersion = 0;
            string commandText = string.Empty;
            lock (DbConnectionLockObject)
            {
                DbConnection conn = GetConnection();
                var transactionEnvelopeExists = TransactionCount > 0;
                try
                {
                    using (DbCommand command = commandCreator(conn, currentVersion))
                    {
                        if (command != null)
                        {
                            // Replaces each "go" that has one whitespace character directly on
                            // each side with a newline, ignoring case. Example: "A\n go \nB"
                            // becomes "A\n", a newline, then "\nB". Words such as "ago" or "goto"
                            // are left alone, because the pattern needs whitespace on both sides.
                            var transformedStatement = Regex.Replace(command.CommandText, @"\sgo\s", Environment.NewLine, RegexOptions.IgnoreCase);
                            DataTemplates dataTemplates = new DataTemplates(DbDataAdapter.Dialect);
                            dataTemplates.ExecuteDatabaseCommandOnServer(TenantSchema, transformedStatement, syncContent, transactionEnvelopeExists);
                            command.CommandText = dataTemplates.TransformText();
                            commandText = command.CommandText;
                            command.Transaction = CurrentTransaction;
                            // Fails fast when TransactionCount says a transaction is open but
                            // CurrentTransaction is null, instead of running the statement outside
                            // it.
                            if (command.Transaction == null && TransactionCount > 0)
                            {
                                throw new InvalidTransactionException(string.Format("No database transaction available while Transaction Count = {0}.", TransactionCount));
                            }

                            // The scalar must be a byte array; it is converted to the version
                            // number returned to the caller.
                            currentVersion = DbAdapter.ByteArrayToUnsignedLong((byte[])command.ExecuteScalarWithRetry(RetryStrategy));
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The logged command text is empty if the failure happened before the template
                    // text was built.
                    Logger.Write(LogLevel.Error, $"{exception.Message}\n\nStackTrace:{exception.StackTrace}\n\nCommandText:{commandText}");
                    throw;
                }
                finally
                {
                    ReleaseConnection();
                }
            }

            return currentVersion;
        }

        /// <summary><inheritdoc/></summary>
        protected override void DeleteBlobGarbage(DbConnection conn, IEnumerable<BlobGarbageRow> blobGarbageCollection)
        {
            // All garbage blob ids go into a single-column DataTable and are deleted with one
            // execution; an empty collection still executes once, with an empty table.
            var cleanupGarbageBlobsCommandText = DbDataAdapter.GetGarbageBlobCleanupCommandText();

            var removedBlobsTable = new DataTable("DataSource");
            removedBlobsTable.Columns.Add("ElementUuid", typeof(Guid));
            foreach (BlobGarbageRow item in blobGarbageCollection)
            {
                removedBlobsTable.Rows.Add(item.BlobUuid);
            }

            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = cleanupGarbageBlobsCommandText;
                cmd.CommandType = CommandType.Text;
                DbParameter prm = cmd.CreateParameter();
                prm.ParameterName = "@BlobGarbage";
                prm.Direction = ParameterDirection.Input;
                prm.Value = removedBlobsTable;
                (prm as SqlParameter).SqlDbType = SqlDbType.Structured;
                (prm as SqlParameter).TypeName = string.Format("{0}{1}SYS_GuidList", TenantSchema, ".");
                cmd.Parameters.Add(prm);
                cmd.ExecuteNonQueryWithRetry(RetryStrategy);
            }
        }

        /// <summary><inheritdoc/></summary>
        protected override DbCommand FindOrCreateCommand(string sqlText, DbConnection connection)
        {
            // Always creates a new command, owned by the caller until FinishCommand disposes it.
            var command = connection.CreateCommand();
            command.Connection = connection;
            command.CommandText = sqlText;
            command.CommandType = CommandType.Text;
            return command;
        }

        /// <summary><inheritdoc/></summary>
        protected override void FinishCommand(DbCommand command)
        {
            // Disposes the command with no null check, so callers must pass a command that was
            // actually created.
            command.Dispose();
        }
    }
}
