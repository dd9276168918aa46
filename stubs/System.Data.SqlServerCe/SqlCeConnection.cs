// Stand-in for SQL Server Compact's connection: opens the database file with SQLite.
namespace System.Data.SqlServerCe
{
    using System.Data.Common;
    using System.IO;
    using Microsoft.Data.Sqlite;

    public sealed class SqlCeConnection : DbConnection
    {
        private string connectionString = string.Empty;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value ?? string.Empty; }
        }

        public override string Database => string.Empty;

        public override string DataSource => new SqlCeConnectionStringBuilder(this.connectionString).DataSource;

        public override string ServerVersion => "4.0";

        public override ConnectionState State => this.Inner == null ? ConnectionState.Closed : ConnectionState.Open;

        internal SqliteConnection Inner { get; private set; }

        internal SqlCeTransaction CurrentTransaction { get; set; }

        public new SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        public new SqlCeTransaction BeginTransaction()
        {
            return (SqlCeTransaction)this.BeginDbTransaction(IsolationLevel.Unspecified);
        }

        public override void Open()
        {
            if (this.Inner != null)
            {
                throw new InvalidOperationException("The connection is already open.");
            }

            var builder = new SqlCeConnectionStringBuilder(this.connectionString);
            if (!File.Exists(builder.DataSource))
            {
                throw new SqlCeException(SqlCeException.FileNotFound, "The database file cannot be found. Check the path to the database. [ Data Source = " + builder.DataSource + " ]");
            }

            // Only Data Source and Default Lock Timeout are read here. Password, Encrypt Database,
            // File Mode and Max Database Size are not applied, while SQL Server Compact uses them
            // to open an encrypted file, open it read-only or exclusive, and cap its size.
            this.Inner = OpenFile(builder.DataSource, SqliteOpenMode.ReadWrite, builder.DefaultLockTimeout);
            this.OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (this.Inner != null)
            {
                this.CurrentTransaction?.Dispose();
                this.Inner.Dispose();
                this.Inner = null;
                this.OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
            }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Opens a SQLite connection to the file with the T-SQL functions and foreign keys on; a file
        /// that is not a database fails here with the SQL Server Compact error for a corrupt file.
        /// </summary>
        internal static SqliteConnection OpenFile(string path, SqliteOpenMode mode, int lockTimeout)
        {
            var inner = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false, DefaultTimeout = Math.Max(1, (lockTimeout + 999) / 1000) }.ToString());
            try
            {
                inner.Open();
                TSqlFunctions.Register(inner);
                using (var command = inner.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM sqlite_master";
                    command.ExecuteScalar();
                    command.CommandText = "PRAGMA foreign_keys = ON";
                    command.ExecuteNonQuery();
                    command.CommandText = "PRAGMA busy_timeout = " + lockTimeout;
                    command.ExecuteNonQuery();
                }

                return inner;
            }
            catch (SqliteException e)
            {
                inner.Dispose();
                throw SqlCeException.From(e);
            }
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (this.Inner == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }

            if (this.CurrentTransaction != null)
            {
                throw new InvalidOperationException("A transaction is already open on this connection.");
            }

            try
            {
                // SQLite always runs Serializable here, while IsolationLevel reports the level
                // that was asked for. SQL Server Compact applies ReadCommitted, RepeatableRead or
                // Serializable as requested.
                this.CurrentTransaction = new SqlCeTransaction(this, this.Inner.BeginTransaction(IsolationLevel.Serializable), isolationLevel);
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }

            return this.CurrentTransaction;
        }

        protected override DbCommand CreateDbCommand()
        {
            return this.CreateCommand();
        }

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }

            base.Dispose(disposing);
        }
    }

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection connection;
        private readonly IsolationLevel isolationLevel;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner, IsolationLevel isolationLevel)
        {
            this.connection = connection;
            this.Inner = inner;
            this.isolationLevel = isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel;
        }

        public override IsolationLevel IsolationLevel => this.isolationLevel;

        internal SqliteTransaction Inner { get; private set; }

        protected override DbConnection DbConnection => this.connection;

        public override void Commit()
        {
            this.End(true);
        }

        public override void Rollback()
        {
            this.End(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.Inner != null)
            {
                this.End(false);
            }

            base.Dispose(disposing);
        }

        private void End(bool commit)
        {
            if (this.Inner == null)
            {
                throw new InvalidOperationException("The transaction has already been committed or rolled back.");
            }

            var inner = this.Inner;
            this.Inner = null;
            this.connection.CurrentTransaction = null;
            try
            {
                if (commit)
                {
                    inner.Commit();
                }
                else
                {
                    inner.Rollback();
                }
            }
            catch (SqliteException e)
            {
                throw SqlCeException.From(e);
            }
            finally
            {
                inner.Dispose();
            }
        }
    }
}
