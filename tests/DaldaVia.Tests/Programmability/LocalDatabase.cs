using System;
using System.IO;
using DaldaVia.Data;
using DaldaVia.Data.Database;

namespace DaldaVia.Tests.Programmability
{
    /// <summary>A new local database, created and opened as the account wizard does.</summary>
    public sealed class LocalDatabase : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tic");

        public LocalDatabase()
        {
            this.UserAccountId = Guid.NewGuid();
            SqlCompactDbClient.CreateDatabase(this.ConnectionString, this.UserAccountId);
            this.Context = this.Open();
        }

        public Guid UserAccountId { get; }

        public DataContext Context { get; private set; }

        /// <summary>The settings it was opened with last.</summary>
        public DataContextSettings Settings { get; private set; }

        /// <summary>The database file, as the settings name it.</summary>
        public string FileName => this.path;

        private string ConnectionString => "Data Source=" + this.path;

        /// <summary>Opens the database again, as the application does after the wizard, so the environment holds the account's user.</summary>
        public void Reopen()
        {
            this.Context.Dispose();
            this.Context = this.Open();
        }

        /// <summary>Opens another context on the database, a client context as the application's or a server context.</summary>
        public DataContext Open(DataContextType type = DataContextType.Client)
        {
            return DataContext.Create(this.Settings = new DataContextSettings
            {
                DataContextType = type,
                AllowUnsignedScripts = true, // as the application's connections open it
                InstallMissingSystemEntities = true,
                PerformVersionCheck = false,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = this.ConnectionString,
                    UserAccountId = this.UserAccountId,
                    InstallMissingSystemObjects = true,
                },
            });
        }

        public void Dispose()
        {
            this.Context.Dispose();
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(this.path), Path.GetFileName(this.path) + "*"))
            {
                File.Delete(file);
            }
        }
    }
}
