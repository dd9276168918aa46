// Stand-in for SQL Server Compact's engine, connection string builder, errors and provider factory, on SQLite files.
namespace System.Data.SqlServerCe
{
    using System.Data.Common;
    using System.IO;
    using System.Reflection;
    using Microsoft.Data.Sqlite;

    public enum VerifyOption
    {
        Default = 0,
        Enhanced = 1,
    }

    public enum RepairOption
    {
        DeleteCorruptedRows = 0,
        RecoverCorruptedRows = 1,
        RecoverAllPossibleRows = 2,
        RecoverAllOrFail = 3,
    }

    /// <summary>
    /// Creates, checks and rebuilds database files. SQLite has one file format and no passwords, so
    /// Upgrade only checks that the file opens and the encryption settings are not applied.
    /// </summary>
    public sealed class SqlCeEngine : IDisposable
    {
        public SqlCeEngine()
        {
        }

        public SqlCeEngine(string connectionString)
        {
            this.LocalConnectionString = connectionString;
        }

        public string LocalConnectionString { get; set; }

        private SqlCeConnectionStringBuilder Settings => new SqlCeConnectionStringBuilder(this.LocalConnectionString);

        public void CreateDatabase()
        {
            var path = this.Settings.DataSource;
            if (File.Exists(path))
            {
                throw new SqlCeException(SqlCeException.FileExists, "The database file already exists. [ File name = " + path + " ]");
            }

            using (var connection = SqlCeConnection.OpenFile(path, SqliteOpenMode.ReadWriteCreate, this.Settings.DefaultLockTimeout))
            using (var command = connection.CreateCommand())
            {
                // Readers and one writer on other connections of the same file go on side by side.
                command.CommandText = "PRAGMA journal_mode = WAL";
                command.ExecuteNonQuery();
            }
        }

        public bool Verify()
        {
            return this.Verify(VerifyOption.Default);
        }

        public bool Verify(VerifyOption option)
        {
            try
            {
                using (var connection = this.Open())
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = option == VerifyOption.Enhanced ? "PRAGMA integrity_check" : "PRAGMA quick_check";
                    return (string)command.ExecuteScalar() == "ok";
                }
            }
            catch (SqlCeException)
            {
                return false;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        /// <summary>
        /// Rewrites the database into the file of the destination connection string, or in place
        /// when there is none.
        /// </summary>
        public void Compact(string destConnectionString)
        {
            this.Rebuild(destConnectionString);
        }

        public void Upgrade()
        {
            this.Open().Dispose();
        }

        public void Repair(string connectionString, RepairOption options)
        {
            // The options argument is ignored: the file is only rewritten with VACUUM, which
            // recovers no rows. SQL Server Compact deletes or recovers corrupted rows as the
            // chosen option says.
            this.Rebuild(connectionString);
        }

        public void Dispose()
        {
        }

        private SqliteConnection Open()
        {
            var path = this.Settings.DataSource;
            if (!File.Exists(path))
            {
                throw new SqlCeException(SqlCeException.FileNotFound, "The database file cannot be found. Check the path to the database. [ Data Source = " + path + " ]");
            }

            return SqlCeConnection.OpenFile(path, SqliteOpenMode.ReadWrite, this.Settings.DefaultLockTimeout);
        }

        private void Rebuild(string destConnectionString)
        {
            var destination = string.IsNullOrEmpty(destConnectionString) ? null : new SqlCeConnectionStringBuilder(destConnectionString).DataSource;
            using (var connection = this.Open())
            using (var command = connection.CreateCommand())
            {
                command.CommandText = destination == null ? "VACUUM" : "VACUUM INTO @destination";
                command.Parameters.AddWithValue("@destination", destination ?? string.Empty);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqliteException e)
                {
                    throw SqlCeException.From(e);
                }
            }
        }
    }

    public sealed class SqlCeConnectionStringBuilder : DbConnectionStringBuilder
    {
        public SqlCeConnectionStringBuilder()
        {
        }

        public SqlCeConnectionStringBuilder(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        public string DataSource
        {
            get { return this.Get("Data Source"); }
            set { this["Data Source"] = value; }
        }

        public string Password
        {
            get { return this.Get("Password"); }
            set { this["Password"] = value; }
        }

        public bool Encrypt
        {
            get { return bool.TryParse(this.Get("Encrypt Database"), out var value) && value; }
            set { this["Encrypt Database"] = value; }
        }

        public string FileMode
        {
            get { return this.Get("File Mode"); }
            set { this["File Mode"] = value; }
        }

        public int MaxDatabaseSize
        {
            get { return int.TryParse(this.Get("Max Database Size"), out var value) ? value : 256; }
            // Read but never enforced in this stub, while SQL Server Compact fails writes that
            // would grow the file past this many megabytes.
            set { this["Max Database Size"] = value; }
        }

        public int DefaultLockTimeout
        {
            get { return int.TryParse(this.Get("Default Lock Timeout"), out var value) ? value : 2000; }
            set { this["Default Lock Timeout"] = value; }
        }

        private string Get(string keyword)
        {
            return this.TryGetValue(keyword, out var value) ? Convert.ToString(value) : string.Empty;
        }
    }

    public class SqlCeException : DbException
    {
        internal const int DuplicateKey = 25016;
        internal const int Corrupt = 25017;
        internal const int FileNotFound = 25046;
        internal const int ConstraintNotFound = 25060;
        internal const int LockTimeout = 25090;
        internal const int FileExists = 25114;
        internal const int ColumnNotFound = 25155;

        public SqlCeException(int nativeError, string message)
            : base(message)
        {
            this.NativeError = nativeError;
        }

        public SqlCeException(int nativeError, string message, Exception innerException)
            : base(message, innerException)
        {
            this.NativeError = nativeError;
        }

        public int NativeError { get; }

        /// <summary>
        /// Gives a SQLite failure the SQL Server Compact error number that the callers branch on.
        /// </summary>
        internal static SqlCeException From(SqliteException e)
        {
            switch (e.SqliteErrorCode)
            {
                case 5: // SQLITE_BUSY
                case 6: // SQLITE_LOCKED
                    return new SqlCeLockTimeoutException(LockTimeout, "SQL Server Compact timed out waiting for a lock. " + e.Message, e);
                case 11: // SQLITE_CORRUPT
                case 26: // SQLITE_NOTADB
                    return new SqlCeException(Corrupt, "The database file is corrupted. " + e.Message, e);
                case 19: // SQLITE_CONSTRAINT
                    return new SqlCeException(e.SqliteExtendedErrorCode == 1555 || e.SqliteExtendedErrorCode == 2067 ? DuplicateKey : 0, e.Message, e);
            }

            // Errors not mapped above get native error 0 unless the message names a missing
            // column, while SQL Server Compact gives each error its own number.
            return new SqlCeException(e.Message.Contains("no such column") ? ColumnNotFound : 0, e.Message, e);
        }
    }

    public class SqlCeLockTimeoutException : SqlCeException
    {
        public SqlCeLockTimeoutException(int nativeError, string message, Exception innerException)
            : base(nativeError, message, innerException)
        {
        }
    }

    /// <summary>
    /// The provider factory; <see cref="Register"/> makes it known to
    /// DbProviderFactories under the invariant name "System.Data.SqlServerCe.4.0".
    /// </summary>
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public const string InvariantName = "System.Data.SqlServerCe.4.0";

        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        private static readonly object RegisterLock = new object();

        /// <summary>
        /// Adds this factory to the table that DbProviderFactories reads from the configuration (the
        /// entry an installed SQL Server Compact puts in machine.config); a second call does nothing.
        /// </summary>
        public static void Register()
        {
            lock (RegisterLock)
            {
                DbProviderFactories.GetFactoryClasses();
                var field = typeof(DbProviderFactories).GetField("_providerTable", BindingFlags.NonPublic | BindingFlags.Static);
                if (((DataTable)field.GetValue(null)).Rows.Find(InvariantName) == null)
                {
                    // A copy with the entry replaces the table, so that a reader on another thread never sees it change.
                    var table = ((DataTable)field.GetValue(null)).Copy();
                    var row = table.NewRow();
                    row["Name"] = "SQL Server Compact Data Provider 4.0";
                    row["Description"] = ".NET Framework Data Provider for Microsoft SQL Server Compact";
                    row["InvariantName"] = InvariantName;
                    row["AssemblyQualifiedName"] = typeof(SqlCeProviderFactory).AssemblyQualifiedName;
                    table.Rows.Add(row);
                    field.SetValue(null, table);
                }
            }
        }

        public override DbConnection CreateConnection() => new SqlCeConnection();

        public override DbCommand CreateCommand() => new SqlCeCommand();

        public override DbParameter CreateParameter() => new SqlCeParameter();

        public override DbDataAdapter CreateDataAdapter() => new SqlCeDataAdapter();

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new SqlCeConnectionStringBuilder();
    }
}
