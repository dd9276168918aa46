// Plain stand-in of the management (routing) server, which this machine does not have: the programs take an exported
// IRoutingService before the service proxy. It answers from the LocalManagementService:* settings of the program's
// app.config: the service is available, and the one account it knows gets the connection information of one local
// tenant, whose server database is a SQL Server Compact file made on first use with the standard data model (the
// container's modules created first, as the programs create them) and the account's user (the tenant's admin).
// Another user or password is refused as the server refuses it.
using System;
using System.ComponentModel.Composition;
using System.Configuration;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using DaldaVia.Common.Modularity;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Version;
using WebManagementService;

namespace DaldaVia.Data.RoutingService
{
    [Export(typeof(IRoutingService))]
    public class LocalManagementService : IRoutingService
    {
        public Func<IRoutingService, Credentials> ChangeCredentialsFunction { get; set; }

        public RoutingServiceStatus GetStatus()
        {
            return new RoutingServiceStatus { IsAvailable = true };
        }

        public ConnectionInformation GetConnectionInformation(string userName, string password)
        {
            return this.GetConnectionInformation(userName, password, true);
        }

        public ConnectionInformation GetConnectionInformation(string userName, string password, bool callChangePasswordFunction)
        {
            var settings = ConfigurationManager.AppSettings;
            if (string.IsNullOrEmpty(userName) || userName != settings["LocalManagementService:UserName"] || password != settings["LocalManagementService:Password"])
            {
                throw new MessageSecurityException("An unsecured or incorrectly secured fault was received from the other party.", new FaultException("Invalid credentials for user " + userName + "."));
            }

            var information = new ConnectionInformation
            {
                Username = userName,
                UserAccountId = new Guid(settings["LocalManagementService:UserAccountId"]),
                IsTenantAdmin = true,
                DataModelLanguage = settings["LocalManagementService:DataModelLanguage"],
                ConnectionString = new SqlCeConnectionStringBuilder { DataSource = Path.Combine(IdentifierHelper.DaldaViaApplicationDataPath, settings["LocalManagementService:TenantDatabase"]) }.ConnectionString,
            };

            var fileName = new SqlCeConnectionStringBuilder(information.ConnectionString).DataSource;
            if (!File.Exists(fileName))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                CreateTenantDatabase(information);
            }

            return information;
        }

        public VersionInformationOverview GetVersionInformation()
        {
            // No release is offered: the update server is Squirrel's (this machine).
            return new VersionInformationOverview();
        }

        /// <summary>
        /// The tenant's server database: system objects and entities, the features of the data-model language installed
        /// as the upgrade installs them, and the account with its user, an admin.
        /// </summary>
        private static void CreateTenantDatabase(ConnectionInformation information)
        {
            // The model's triggers name types a module registers when it is created: the first caller may not have created
            // the modules yet (the script runner opens its data context first).
            CompositionCatalog.Current.GetExports<FrameworkModule, FrameworkModuleMetadata>().Select(module => module.Value).ToList();

            using (var engine = new SqlCeEngine(information.ConnectionString))
            {
                engine.CreateDatabase();
            }

            using (var context = DataContext.Create(new DataContextSettings
            {
                DataContextType = DataContextType.Server,
                AllowUnsignedScripts = true,
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ProviderName = "System.Data.SqlServerCe.4.0", ConnectionString = information.ConnectionString, InstallMissingSystemObjects = true },
            }))
            {
                context.EnableSystemMode();
                InstallationManager.Create(context, null, information.DataModelLanguage).ActivateAndInstallFeatures(UpdateCoordinator.GetFeatures(information.DataModelLanguage).ToArray());

                var account = context.Model.Entities["SYS_UserAccount"].CreateEntityObject<EntityObject>(information.UserAccountId);
                account.MarkAsNew(true);
                context.SaveObject(account);
                var user = context.Model.Entities["APP_UserDetail"].CreateEntityObject<EntityObject>(context.Environment);
                user.SetMember("APP_Username", information.Username);
                user.SetMember("APP_IsTenantAdmin", true);
                user.SetMember("APP_UserAccount", account);
                context.SaveObject(user);
                var role = context.Model.Entities["APP_UserDetailRole"].CreateEntityObject<EntityObject>(context.Environment);
                role.SetMember("APP_UserDetail", user);
                role.SetMember("APP_UserRole", context.SelectSingle("From R In APP_UserRole Where R.APP_Code = 'Admin' Select R"));
                context.SaveObject(role);
            }
        }
    }
}
