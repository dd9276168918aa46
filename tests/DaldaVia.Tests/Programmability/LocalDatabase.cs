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
            var userAccountId = Guid.NewGuid();
            var connectionString = "Data Source=" + this.path;
            SqlCompactDbClient.CreateDatabase(connectionString, userAccountId);
            this.Context = DataContext.Create(new DataContextSettings
            {
                DataContextType = DataContextType.Client,
                InstallMissingSystemEntities = true,
                PerformVersionCheck = false,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = connectionString,
                    UserAccountId = userAccountId,
                    InstallMissingSystemObjects = true,
                },
            });
        }

        public DataContext Context { get; }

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
