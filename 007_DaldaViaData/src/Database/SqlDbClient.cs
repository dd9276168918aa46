/*
 * Connects the generic database client to SQL Server. It creates connections and commands through
 * the registered Microsoft.Data.SqlClient provider factory, exposes the current connection and
 * transaction to callers, and runs write batches and blob garbage deletes with the retry strategy.
 * ExecuteDatabaseOperation serializes work on the shared connection with a lock, wraps the command
 * text in a server-side template given the sync flag and the open-transaction state, and always
 * releases the connection afterwards. Commands are created fresh for each text and disposed when
 * finished.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DaldaVia.Common.Database;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.Database.StringTemplates;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// <see cref="DbConnection"/> and <see cref="DbCommand"/> wrapper for accessing a SQL Server database.
	/// </summary>
	[SuppressMessage("Major Code Smell", "S4055:Domain types and future tenant schemas should not be hard coded", Justification = "Calling by reflection. Would break and requires configuration effort for every new schema.")]
	public sealed class SqlDbClient : DbClient
	{
		/// <summary>
		/// DbProviderFactories.GetFactory throws if the Microsoft.Data.SqlClient provider is not
		/// registered for the process.
		/// </summary>
		internal SqlDbClient(DbClientSettings settings, string tenantSchema)
			: base(settings, DbProviderFactories.GetFactory("Microsoft.Data.SqlClient"), new SqlDataAdapter(tenantSchema), false)
		{
		}

		#region IDbClient Members

		/// <summary>
		/// Determines whether the database server are supporting the table value parameters.
		/// </summary>
		/// <returns>True if SQL Server, otherwise false.</returns>
		public override bool SupportsTableValuedParameters
		{
			get
			{
				// True only when the table-valued parameter types batch is installed in the
				// database.
				return this.HasBatchInstalled(SystemComponentUuids.TableValuedParameterTypes);
			}
		}

		/// <summary>
		/// Determines whether the database engine supports the disabling of check constraints.
		/// </summary>
		/// <returns>true if available, otherwise false.</returns>
		public override bool SupportsNoCheckConstraint
		{
			get
			{
				// mssql offers the same db syntax from sql
				return true;
			}
		}

		/// <summary>
		/// Gets the connection statistic if available.
		/// </summary>
		internal override string StatisticsText
		{
			get
			{
				return "SQL Server Connection, no statistics available.";
			}
		}

		/// <summary>
		/// Gets the connection statistic with query strings if available.
		/// </summary>
		internal override string StatisticsTextWithQueries
		{
			get
			{
				return StatisticsText;
			}
		}
		#endregion


		/// <summary>
		/// Hands out the client's connection and current transaction as SQL Server types; the as
		/// cast yields a null transaction when none is open.
		/// </summary>
		public void Execute(Action<SqlConnection, SqlTransaction> action)
		{
			action(GetConnection() as SqlConnection, CurrentTransaction as SqlTransaction);
		}

		public async Task ExecuteAsync(Func<SqlConnection, SqlTransaction, Task> action)
		{
			await action(GetConnection() as SqlConnection, CurrentTransaction as SqlTransaction);
		}

		/// <summary>
		/// Creates the model deserializer.
		/// </summary>
		/// <returns>New <see cref="ModelDeserializer"/> object.</returns>
		internal override ModelDeserializer CreateModelDeserializer(DbConnection connection)
		{
			return new SqlModelDeserializer(this.TenantSchema, (SqlConnection)connection, this.CurrentTransaction);
		}

		/// <summary>
		/// Opens a new connection on each call, separate from the shared one; the caller owns it
		/// and must dispose it.
		/// </summary>
		protected internal override async Task<DbConnection> OpenConnectionAsync(System.Threading.CancellationToken cancellationToken)
		{
			var conn = (SqlConnection)DbFactory.CreateConnection();
			conn.ConnectionString = ConnectionString;
			await conn.OpenAsync(cancellationToken);
			return conn;
		}

		[CLSCompliant(false)]
		protected override ulong ExecuteDatabaseOperation(Func<DbConnection, ulong, DbCommand> commandCreator, bool syncContent)
		{
			var commandText = string.Empty;
			ulong returnValue = 0;

			// The lock keeps concurrent operations from using the shared connection and
			// transaction at the same time.
			lock (DbConnectionLockObject)
			{
				var conn = this.GetConnection();
				// Captured before the command is built and passed to the template together with
				// syncContent.
				bool hasTransaction = TransactionCount > 0;
				try
				{
					// The creator receives the connection and a current value of 0; a null command
					// skips execution and the method returns 0.
					using (DbCommand command = commandCreator(conn, returnValue))
					{
						if (command != null)
						{
							// Replaces go only when whitespace surrounds it, so the separators
							// from SqlDataAdapter become line breaks; a go at the very start or
							// end of the text, or inside a word such as gone, is left alone.
							var regex = new Regex("\\sgo\\s", RegexOptions.IgnoreCase);
							string originatedSqlText = regex.Replace(command.CommandText, System.Environment.NewLine);

							// Normalize query string in SQL server dialect.
							DataTemplates dataTemplates = new DataTemplates(this.DbDataAdapter.Dialect);
							dataTemplates.ExecuteDatabaseCommandOnServer(TenantSchema, originatedSqlText, syncContent, hasTransaction);

							// create the command and add it to the transactions and connections
							command.CommandText = dataTemplates.TransformText();
							commandText = command.CommandText;
							command.Transaction = CurrentTransaction;
							// A positive transaction count with no transaction object stops the
							// command instead of running it outside the transaction. After that,
							// the scalar result must be a byte array, which DbAdapter converts to
							// ulong, or the cast throws.
							if (command.Transaction == null && TransactionCount > 0)
							{
								throw new InvalidTransactionException(string.Format("No database transaction available while Transaction Count = {0}.", TransactionCount));
							}

							// execute the command
							returnValue = DbAdapter.ByteArrayToUnsignedLong((byte[])command.ExecuteScalarWithRetry(RetryStrategy));
						}
					}
				}
				catch (Exception ex)
				{
					// The logged command text is empty when the failure happened before
					// templating; the exception is rethrown unchanged.
					Common.Logger.Write(Common.LogLevel.Error, $"{ex.Message}\n\nStackTrace:{ex.StackTrace}\n\nCommandText:{commandText}");
					throw;
				}
				finally
				{
					// Runs on success and on failure, so the connection is released after every
					// operation.
					this.ReleaseConnection(false);
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Sends the UUIDs of all garbage rows as one table-valued parameter of the schema's
		/// SYS_GuidList type and runs the cleanup text once with retries; an empty collection still
		/// sends an empty table.
		/// </summary>
		protected override void DeleteBlobGarbage(DbConnection conn, IEnumerable<BlobGarbageRow> blobGarbageCollection)
		{
			// delete the garbage if possible
			var commandText = this.DbDataAdapter.GetGarbageBlobCleanupCommandText();

			// create the predicate data table which is actually the table parameters
			var table = new DataTable("DataSource");
			table.Columns.Add("ElementUuid", typeof(Guid));

			// add all rows which must be deleted to the structure
			foreach (var row in blobGarbageCollection)
			{
				table.Rows.Add(row.BlobUuid);
			}

			using (var command = conn.CreateCommand())
			{
				command.CommandText = commandText;
				command.CommandType = CommandType.Text;

				// create the parameter for the garbage collection table
				var parameter = command.CreateParameter();
				parameter.ParameterName = "@BlobGarbage";
				parameter.Direction = ParameterDirection.Input;
				parameter.Value = table;
				((SqlParameter)parameter).SqlDbType = System.Data.SqlDbType.Structured;
				((SqlParameter)parameter).TypeName = $"{this.TenantSchema}.SYS_GuidList";
				command.Parameters.Add(parameter);

				command.ExecuteNonQueryWithRetry(RetryStrategy);
			}
		}

		protected override DbCommand FindOrCreateCommand(string sqlText, DbConnection connection)
		{
			// Always creates a new command; nothing is looked up, and FinishCommand disposes it
			// afterwards.
			var command = connection.CreateCommand();
			command.Connection = connection;
			command.CommandText = sqlText;

			#pragma warning disable RS0030 // Do not used banned APIs - We currently migrate to SqlDbClient and need an explicit setting of the commandtype
			command.CommandType = CommandType.Text;
			#pragma warning restore RS0030 // Do not used banned APIs

			return command;
		}

		protected override void FinishCommand(DbCommand command)
		{
			command.Dispose();
		}
	}
}
