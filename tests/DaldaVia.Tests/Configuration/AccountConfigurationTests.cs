using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.RoutingService;
using DaldaVia.Data.Sync;
using DaldaVia.Programmability;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Version;
using Xunit;

namespace DaldaVia.Tests.Configuration
{
    /// <summary>
    /// The first start's account configuration wizard (028 AccountConfigurationViewModel.Validate) without its WPF: its
    /// calls page by page against the management service's stand-in and its first sync, then the shell's connections of
    /// the next start.
    /// </summary>
    [Collection("DaldaViaApplication")]
    public class AccountConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        static AccountConfigurationTests()
        {
            // SyncSession reads its queries with WPF's XamlReader: the test assembly answers for it (see LocalSyncTests).
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationFramework,") ? typeof(AccountConfigurationTests).Assembly : null;
        }

        public AccountConfigurationTests()
        {
            Directory.CreateDirectory(this.folder);
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(this.folder, "data"));
            IdentifierHelper.CommandLineConfigurationName = "Test";

            // The program's container: the feature providers of Programmability (its error report handler names WPF's
            // dialog) and the stand-in, both beside the program.
            new DaldaViaModule();
            CompositionCatalog.Current = new CompositionContainer(new AggregateCatalog(
                new TypeCatalog(typeof(DaldaViaModule).Assembly.GetTypes().Where(t => t != typeof(ErrorReportHandler))),
                new AssemblyCatalog(typeof(LocalManagementService).Assembly)));
        }

        public void Dispose()
        {
            DaldaViaApplication.Current.Dispose();
            CompositionCatalog.Current = null;
            Directory.Delete(this.folder, true);
        }

        [Fact]
        public void WizardSetsUpTheDatabaseAndTheAccountAndTheNextStartOpensTheShellsConnections()
        {
            var application = DaldaViaApplication.Current;
            var settings = this.RunWizard(application);
            var userName = ConfigurationManager.AppSettings["LocalManagementService:UserName"];

            // The next start: the shell's connections, the local database opened from the settings.
            application.Dispose();
            application.InitializeSettings();
            // It holds the tenant's model and the account's user, and the device.
            Assert.True(application.InitializeDataContext(true, new[] { ConnectionType.Processing, ConnectionType.Input }, new[] { ConnectionType.Processing }));
            var local = DataContextConnections.ApplicationClient.FullDataContext;
            Assert.True(local.Model.Entities.Contains("APP_Timesheet"));
            Assert.Equal(userName, local.Environment.CurrentUser.GetMember("APP_Username"));
            Assert.Equal("Notebook", local.SelectSingle("From D In Device Where D.DeviceUuid = @Id Select D", new[] { new QueryParameter("@Id", settings.DeviceId) }).GetMember("DeviceName"));
        }

        [Fact]
        public void AModelChangeSavedOnTheServerRightAfterASyncReachesTheClientWithTheNextSync()
        {
            var application = DaldaViaApplication.Current;
            var settings = this.RunWizard(application);

            // A user entity, synced; right after that sync the administration adds a property to it and a new entity.
            var server = DataContextConnections.Current.First(c => c.ConnectionType == ConnectionType.ApplicationServer).FullDataContext;
            var model = server.GetWritableModel();
            model.Entities.Add(new ModelEntity { Ownership = Ownership.User, Name = "Machine", SyncBehavior = SyncContent.ModelAndData });
            server.SaveModel(model);
            Sync(settings, false);
            model = server.GetWritableModel();
            model.Entities["USR_Machine"].Properties.Add(new TextProperty { Ownership = Ownership.User, Name = "Location", MaxStorageSize = 100, IsNullable = true });
            var vendor = new ModelEntity { Ownership = Ownership.User, Name = "Vendor", SyncBehavior = SyncContent.ModelAndData };
            vendor.Properties.Add(new TextProperty { Ownership = Ownership.User, Name = "Name", MaxStorageSize = 100, IsNullable = true });
            model.Entities.Add(vendor);
            server.SaveModel(model);

            Sync(settings, false);
            var local = DataContextConnections.Current.First(c => c.ConnectionType == ConnectionType.ApplicationClient).FullDataContext;
            local.RefreshModel();
            Assert.True(local.Model.Entities["USR_Machine"].Properties.Contains("USR_Location"));
            Assert.True(local.Model.Entities["USR_Vendor"].Properties.Contains("USR_Name"));
            // The table and the column are there.
            Assert.Empty(local.Select("From M In USR_Machine Where M.USR_Location = Null Select M"));
            Assert.Empty(local.Select("From V In USR_Vendor Select V"));
        }

        private DaldaViaApplicationSettings RunWizard(DaldaViaApplication application)
        {
            application.InitializeSettings();
            var settings = application.ApplicationSettings;
            var userName = ConfigurationManager.AppSettings["LocalManagementService:UserName"];
            var password = ConfigurationManager.AppSettings["LocalManagementService:Password"];

            // Welcome and account: the service is available and knows the account.
            var routingService = application.CreateRoutingService();
            Assert.True(routingService.GetStatus().IsAvailable);
            settings.UserAccountId = routingService.GetConnectionInformation(userName, password, false).UserAccountId;

            // Database file: a new file with the features recorded, then the client and the tenant's server context.
            settings.ServiceUser = userName;
            settings.ServicePassword = password;
            settings.ClientDatabaseFilename = IdentifierHelper.DatabaseFileName;
            Directory.CreateDirectory(Path.GetDirectoryName(settings.ClientDatabaseFilename));
            SqlCompactDbClient.CreateDatabase(settings.ClientConnectionString, settings.UserAccountId);
            using (var dataContext = DataContext.Create(new DataContextSettings
            {
                DbClientSettings = new DbClientSettings { ConnectionString = settings.ClientConnectionString, ProviderName = "System.Data.SqlServerCe.4.0", TenantSchema = settings.ServerDatabaseSchema, InstallMissingSystemObjects = true, UserAccountId = settings.UserAccountId },
                InstallMissingSystemEntities = true,
                DataContextType = DataContextType.Client,
                PerformVersionCheck = false,
            }))
            {
                var culture = application.DataModelLanguage ?? "en";
                InstallationManager.Create(dataContext, dataModelLanguage: culture).ActivateAndInstallFeatures(UpdateCoordinator.GetFeatures(culture).ToArray(), ComponentInstallationOptions.None);
            }

            // (The wizard's Client and Server connections are the application's.)
            Assert.True(application.InitializeDataContext(true, new[] { ConnectionType.ApplicationClient, ConnectionType.ApplicationServer }, new[] { ConnectionType.ApplicationClient, ConnectionType.ApplicationServer }, true));
            var server = DataContextConnections.Current.First(c => c.ConnectionType == ConnectionType.ApplicationServer).FullDataContext;
            Assert.Equal(DataContextType.Server, server.DataContextType);
            // The account's user is the server context's current user; it takes the chosen culture, and has no device yet.
            var user = server.Environment.CurrentUser;
            Assert.Equal(userName, user.GetMember("APP_Username"));
            user.SetMember("APP_CultureInfo", server.SelectSingle("From C In APP_CultureInfo Where C.APP_CultureInfoName = @CultureName Select C", new[] { new QueryParameter("@CultureName", "en-US") }));
            server.SaveObject(user);
            Assert.Empty(server.Select("From D In Device Where D.UserAccount.UserAccountUuid = @Id Select D", new[] { new QueryParameter("@Id", settings.UserAccountId) }));

            // Device: a new one.
            settings.DeviceId = settings.SelectedDeviceId = Guid.NewGuid();
            settings.Save();

            // Signal data password: a new key, kept with the account on the server.
            var userNameParam = new[] { new QueryParameter("@Username", userName) };
            var key = EncryptionHelper.GenerateKey();
            var salt = EncryptionHelper.GenerateSalt();
            var protectionKey = EncryptionHelper.DeriveKey("signal data", salt);
            server.DbClient.BeginTransaction();
            var account = (EntityObject)server.SelectSingle("From U In UserDetail Where U.Username = @Username Select New With { U.UserAccount }", userNameParam).GetMember("UserAccount");
            account.SetMember("Salt", salt);
            account.SetMember("BlobEncryptionKey", EncryptionHelper.Encrypt(key, protectionKey));
            server.SaveObject(account);
            server.DbClient.TryCommitTransaction();
            settings.BlobEncryptionKeyProtectionKey = protectionKey;
            settings.Save();
            account = server.SelectSingle("From A In UserAccount Where A.UserAccountUuid = @Id Select A", new[] { new QueryParameter("@Id", settings.UserAccountId) });
            Assert.Equal(key, EncryptionHelper.Decrypt((byte[])account.GetMember("BlobEncryptionKey"), protectionKey));

            // The first sync, as the wizard's sync manager runs it, marked initial.
            Sync(settings, true);

            // The sync succeeded: the wizard saves the new device in the local database.
            var device = DataContextConnections.Default.DataContext.Model.Entities["SYS_Device"].CreateEntityObject<EntityObject>(settings.DeviceId, null);
            device.SetMember("DeviceName", "Notebook");
            device.SetMember("UserAccount", settings.UserAccountId);
            device.MarkAsNew(true);
            DataContextConnections.Default.FullDataContext.SaveObject(device);
            return settings;
        }

        /// <summary>
        /// Syncs as the sync manager does (SyncManager.Sync; the manager is a WPF Freezable): on clones of the
        /// application's two connections in sync mode, the manager's content.
        /// </summary>
        private static void Sync(DaldaViaApplicationSettings settings, bool initial)
        {
            var sync = new[] { ConnectionType.ApplicationClient, ConnectionType.ApplicationServer }.Select(type =>
            {
                var connection = DataContextConnections.Current.First(c => c.ConnectionType == type).Clone();
                var createSettings = connection.CreateSettings;
                connection.CreateSettings = () => { var s = createSettings(); s.DataContextSettings.IsSyncMode = true; return s; };
                connection.InitializeOrThrow();
                return connection;
            }).ToArray();
            sync[0].FullDataContext.Sync(new SyncSettings
            {
                BlobRetryInfo = new BlobRetryInfo(), ServerContext = sync[1].FullDataContext, CurrentUserAccountUuid = sync[1].CurrentSettings.UserAccountUuid,
                SyncContent = SyncContent.Data, UseTransaction = true, IsInitialSync = initial, CurrentDeviceId = settings.DeviceId,
            });
            Array.ForEach(sync, c => c.FullDataContext.Dispose());
        }
    }
}
