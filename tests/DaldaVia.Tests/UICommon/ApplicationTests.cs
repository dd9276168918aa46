using System;
using System.Data.SqlServerCe;
using System.IO;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using Xunit;

// The tests run one at a time: the program opens its data contexts and registers its modules' functions one after
// the other, and Mono's XAML schema context (read by every database client's install) is not safe beside another thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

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
        public void LocalDatabaseIsUpgradedAndOpenedFromTheSettingsAndItsBlobKeyUnlocked()
        {
            var application = DaldaViaApplication.Current;
            application.InitializeSettings();
            application.ApplicationSettings.ClientDatabaseFilename = Path.Combine(this.folder, "daldavia.tic");
            application.ApplicationSettings.UserAccountId = Guid.NewGuid();
            application.ApplicationSettings.Save();
            var blobKey = CreateLocalDatabase(application.ApplicationSettings);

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
            Assert.Equal(blobKey, connection.FullDataContext.DbClient.BlobEncryptionKey);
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
        /// The local database as the first-run configuration leaves it: the account's user (its model comes
        /// with the first synchronization), whose account keeps the blob key encrypted with the settings' key.
        /// </summary>
        private static byte[] CreateLocalDatabase(DaldaViaApplicationSettings settings)
        {
            SqlCompactDbClient.CreateDatabase(settings.ClientConnectionString, settings.UserAccountId);
            using (var created = DataContext.Create(new DataContextSettings
            {
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ConnectionString = settings.ClientConnectionString, UserAccountId = settings.UserAccountId, InstallMissingSystemObjects = true },
            }))
            {
                created.EnableSystemMode();
                var model = created.GetWritableModel();
                var userDetail = new ModelEntity { Name = "UserDetail", Ownership = Ownership.ApplicationSpecific };
                userDetail.Properties.Add(new TextProperty { Name = "Username", MaxStorageSize = 50, IsNullable = true });
                userDetail.Relations.Add(new Relation { Name = "UserAccount", Target = model.Entities["UserAccount"], BackReferenceName = "UserDetails" });
                model.Entities.Add(userDetail);
                created.SaveModel(model);
                created.RefreshModel();

                var blobKey = EncryptionHelper.GenerateKey();
                settings.BlobEncryptionKeyProtectionKey = EncryptionHelper.GenerateKey();
                var account = created.Model.Entities["UserAccount"].CreateEntityObject<EntityObject>(settings.UserAccountId);
                account.MarkAsNew(true);
                account.SetMember("BlobEncryptionKey", EncryptionHelper.Encrypt(blobKey, settings.BlobEncryptionKeyProtectionKey));
                created.SaveObject(account);
                var user = created.Model.Entities["UserDetail"].CreateEntityObject<EntityObject>();
                user.SetMember("UserAccount", account);
                created.SaveObject(user);
                return blobKey;
            }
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
}
