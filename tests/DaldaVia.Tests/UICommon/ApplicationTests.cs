using System;
using System.Data.SqlServerCe;
using System.IO;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    /// <summary>
    /// The application's start without WPF: its settings in their own folder, then the data context
    /// connections of a local database made from them.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class ApplicationTests : IDisposable
    {
        private static readonly Guid LastSystemObjectBatch = new Guid("72ad214b-2bd8-4ef8-88c8-0367fe4b5a5a");

        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ApplicationTests()
        {
            // The settings file lives under the local application data folder (XDG_DATA_HOME here).
            Directory.CreateDirectory(this.folder);
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.folder, "data"));
            IdentifierHelper.CommandLineConfigurationName = "Test";
        }

        public void Dispose()
        {
            DaldaViaApplication.Current.Dispose();
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void LocalDatabaseIsUpgradedAndOpenedFromTheSettings()
        {
            var application = DaldaViaApplication.Current;
            application.InitializeSettings();
            application.ApplicationSettings.ClientDatabaseFilename = Path.Combine(this.folder, "daldavia.tic");
            application.ApplicationSettings.UserAccountId = Guid.NewGuid();
            application.ApplicationSettings.Save();
            CreateLocalDatabase(application.ApplicationSettings);

            // The database misses the last system object batch of these binaries: the version check
            // fails, the database is upgraded and the connection opened again.
            Assert.Equal(1, ExecuteOnLocalDatabase(application.ApplicationSettings, "DELETE FROM [SYS_InstalledBatch] WHERE [SYS_BatchUuid] = @p0", LastSystemObjectBatch));
            Assert.True(application.InitializeDataContext(false, new[] { ConnectionType.Processing, ConnectionType.Input }, new[] { ConnectionType.Processing }));

            var connection = DataContextConnections.Default;
            Assert.Same(connection, DataContextConnections.ApplicationClient);
            Assert.True(connection.Initialized);
            Assert.False(DataContextConnections.ApplicationServer.Initialized);
            Assert.Equal(DataContextType.Client, connection.FullDataContext.DataContextType);
            Assert.True(connection.DataContext.Model.Entities.Contains("UserAccount"));
            Assert.Equal(1, ExecuteOnLocalDatabase(application.ApplicationSettings, "UPDATE [SYS_InstalledBatch] SET [SYS_Mandatory] = [SYS_Mandatory] WHERE [SYS_BatchUuid] = @p0", LastSystemObjectBatch));
        }

        private static int ExecuteOnLocalDatabase(DaldaViaApplicationSettings settings, string sql, object value)
        {
            using (var connection = new SqlCeConnection(SqlCompactDbClient.GetConnectionStringInternal(settings.ClientConnectionString, settings.UserAccountId)))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                command.Parameters.AddWithValue("@p0", value);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The local database as the first-run configuration creates it.
        /// </summary>
        private static void CreateLocalDatabase(DaldaViaApplicationSettings settings)
        {
            SqlCompactDbClient.CreateDatabase(settings.ClientConnectionString, settings.UserAccountId);
            var created = DataContext.Create(new DataContextSettings
            {
                DataContextType = DataContextType.Client,
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ConnectionString = settings.ClientConnectionString, UserAccountId = settings.UserAccountId, InstallMissingSystemObjects = true },
            });
            created.Dispose();
        }

        [Fact]
        public void SecureSettingsAreStoredEncryptedAndReadBack()
        {
            DaldaViaApplication.Current.InitializeSettings();
            DaldaViaApplication.Current.ApplicationSettings.ServicePassword = "pa55word";
            DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = "plain.tic";
            DaldaViaApplication.Current.ApplicationSettings.Save();

            var stored = File.ReadAllText(IdentifierHelper.ConfigurationFileName);
            Assert.DoesNotContain("pa55word", stored);
            Assert.Contains("plain.tic", stored);

            DaldaViaApplication.Current.InitializeSettings();
            Assert.Equal("pa55word", DaldaViaApplication.Current.ApplicationSettings.ServicePassword);
        }
    }

    /// <summary>
    /// The tests of the application's start run alone: the program registers its modules' functions before any query
    /// runs, and the registration is not safe beside a query of another test.
    /// </summary>
    [CollectionDefinition("DaldaViaApplication", DisableParallelization = true)]
    public class DaldaViaApplicationCollection
    {
    }
}
