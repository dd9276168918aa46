using System;
using System.Data.SqlServerCe;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Tests.ImportExport;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.Administration;
using DaldaVia.UI.Modules.Administration.CreateDialogs;
using DaldaVia.UI.Modules.Administration.Properties;
using Xunit;

namespace DaldaVia.Tests.Administration
{
    /// <summary>
    /// The create dialogs' view models over a local database, filled as the object explorer and the entity editor fill
    /// them. They load WindowsBase, after which Mono's System.Xaml reads no XAML (which the database's creation
    /// needs): each test runs in an application domain of its own, where the database is made first.
    /// </summary>
    public class CreateDialogTests : MarshalByRefObject
    {
        [Fact]
        public void ExplorerDialogsRefuseNamesTheModelHoldsAndAcceptNewOnes() => Run(nameof(CreateDialogSession.ExplorerDialogsRefuseNamesTheModelHoldsAndAcceptNewOnes));

        [Fact]
        public void PropertyRelationAndValidationFromTheEntityEditorDialogsAreStoredWithTheEntity() => Run(nameof(CreateDialogSession.PropertyRelationAndValidationFromTheEntityEditorDialogsAreStoredWithTheEntity));

        [Fact]
        public void ANewEntityWithAPropertyAndANewActionAsTheExplorerCreatesThemAreSavedAndReadBack() => Run(nameof(CreateDialogSession.ANewEntityWithAPropertyAndANewActionAsTheExplorerCreatesThemAreSavedAndReadBack));

        [Fact]
        public void TheShellsServerConnectionTakesTheExplorersModelChangesAndImpersonationTakesTheOpenContexts() => Run(nameof(CreateDialogSession.TheShellsServerConnectionTakesTheExplorersModelChangesAndImpersonationTakesTheOpenContexts));

        private static void Run(string test)
        {
            var domain = AppDomain.CreateDomain("Administration", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                ((CreateDialogTests)domain.CreateInstanceAndUnwrap(typeof(CreateDialogTests).Assembly.FullName, typeof(CreateDialogTests).FullName)).RunHere(test);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// A failure crosses the application domains as its text (xunit's exceptions do not serialize).
        /// </summary>
        public void RunHere(string test)
        {
            // The explorer points at WPF's UIElement and error dialog, which Mono lacks: the test assembly answers for
            // PresentationCore and PresentationFramework with the types below.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => e.Name.StartsWith("PresentationCore,") || e.Name.StartsWith("PresentationFramework,") ? typeof(CreateDialogTests).Assembly : null;
            using (var db = new LocalDatabase())
            {
                try
                {
                    typeof(CreateDialogSession).GetMethod(test).Invoke(null, new object[] { db });
                }
                catch (TargetInvocationException ex)
                {
                    throw new InvalidOperationException(ex.InnerException.ToString());
                }
            }
        }
    }

    /// <summary>
    /// Internal, so that test discovery does not load the dialogs' types. The application's settings are read as at
    /// the program's start (the dialogs ask them which entities to offer).
    /// </summary>
    internal static class CreateDialogSession
    {
        public static void ExplorerDialogsRefuseNamesTheModelHoldsAndAcceptNewOnes(LocalDatabase db)
        {
            StartApplication();
            var connection = new DataContextConnection { Name = "Local", ConnectionType = ConnectionType.Database, DataContext = db.Context };

            var entity = new NewEntityViewModel { DataContextConnection = connection, EntityName = "Customer", InvariantFriendlyName = "Customer" };
            Assert.Equal(Resources.NewEntity_EntityAlreadyExists, entity.Error);
            entity.EntityName = "Supplier";
            entity.InvariantFriendlyName = null;
            Assert.Equal(Resources.NewEntity_InvariantFriendlyNameRequired, entity.Error);
            entity.InvariantFriendlyName = "Supplier";
            Assert.Empty(entity.Error);

            var list = new NewListViewModel { DataContextConnection = connection, ViewName = "Customers" };
            Assert.Contains(list.ModelEntities, e => e.Name == "USR_Customer");
            Assert.Equal(Resources.NewList_EntityRequired, list.Error);
            list.ModelEntity = list.ModelEntities.First(e => e.Name == "USR_Customer");
            Assert.Empty(list.Error);

            var action = new NewActionViewModel { DataContextConnection = connection, Name = "1st", InvariantFriendlyName = "First" };
            Assert.Equal(Resources.NewAction_NameNotValid, action.Error);

            var culture = new NewCultureViewModel { DataContextConnection = connection };
            Assert.Equal(Resources.NewCulture_NameRequired, culture.Error);
            culture.CultureName = CultureInfo.GetCultureInfo("de");
            Assert.Empty(culture.Error);
        }

        public static void PropertyRelationAndValidationFromTheEntityEditorDialogsAreStoredWithTheEntity(LocalDatabase db)
        {
            StartApplication();
            var context = db.Context;
            var model = context.GetWritableModel();
            var invoice = model.Entities["Invoice"];

            var property = new NewModelEntityPropertyModel { ModelEntity = invoice, PropertyName = "Total", InvariantFriendlyName = "Total", SelectedDataType = typeof(NumericProperty) };
            Assert.Empty(property.Error);
            invoice.Properties.Add(property.CreateSelectedInstance());

            var relation = new NewModelEntityRelationModel { WriteableModel = model, RelationName = "Payer", InvariantFriendlyName = "Payer", InvariantFriendlyBackReferenceName = "Paid invoices", BackReferenceName = "PaidInvoices" };
            Assert.Equal(Resources.NewModelEntityRelation_RelatesToRequired, relation.Error);
            relation.RelationTarget = (ModelEntity)relation.ModelEntities.First(e => e.Name == "USR_Customer");
            Assert.Empty(relation.Error);
            invoice.Relations.Add(relation.CreateRelationInstance());

            var validation = new NewModelEntityValidationModel { WriteableEntity = invoice, ValidationName = "TotalPositive", Message = "The total must be positive", Condition = "Current.Total >" };
            Assert.NotEmpty(validation.Error);
            validation.Condition = "Current.Total > 0";
            Assert.Empty(validation.Error);
            invoice.ValidationRules.Add(validation.CreateValidationRuleInstance());

            context.SaveModel(model);
            context.RefreshModel();

            var stored = context.Model.Entities["Invoice"];
            Assert.True(stored.Properties.Contains("Total"));
            Assert.Equal("USR_Customer", stored.Relations["Payer"].Target.Name);
            Assert.Equal("Current.Total > 0", stored.ValidationRules["TotalPositive"].Condition);
            property = new NewModelEntityPropertyModel { ModelEntity = stored, PropertyName = "Total", InvariantFriendlyName = "Total", SelectedDataType = typeof(TextProperty) };
            Assert.Equal(Resources.NewModelEntityProperty_PropertyAlreadyExists, property.Error);
        }

        /// <summary>
        /// A name without a prefix, as typed in the explorer's dialogs: the new entity, its property and the new action
        /// belong to the user.
        /// </summary>
        public static void ANewEntityWithAPropertyAndANewActionAsTheExplorerCreatesThemAreSavedAndReadBack(LocalDatabase db)
        {
            StartApplication();
            var context = db.Context;
            var connection = new DataContextConnection { Name = "Local", ConnectionType = ConnectionType.Database, DataContext = context };
            var model = context.GetWritableModel();
            var entityDialog = new NewEntityViewModel { DataContextConnection = connection, EntityName = "Gadget", InvariantFriendlyName = "Gadget" };
            Assert.Empty(entityDialog.Error);
            model.Entities.Add(new ModelEntity { Ownership = Ownership.User, Name = entityDialog.EntityName, InvariantFriendlyName = entityDialog.EntityName });
            var property = new NewModelEntityPropertyModel { ModelEntity = model.Entities["Gadget"], PropertyName = "Weight", InvariantFriendlyName = "Weight", SelectedDataType = typeof(NumericProperty) };
            model.Entities["Gadget"].Properties.Add(property.CreateSelectedInstance());
            var actionDialog = new NewActionViewModel { DataContextConnection = connection, Name = "ScoreGadgets", InvariantFriendlyName = "Score gadgets" };
            Assert.Empty(actionDialog.Error);
            model.Actions.Add(new ModelAction { Ownership = Ownership.User, Name = actionDialog.Name, InvariantFriendlyName = actionDialog.Name, Binding = new IronPythonBinding { SourceCode = "pass" } });

            context.SaveModel(model);
            context.RefreshModel();

            Assert.Equal("USR_Weight", context.Model.Entities["USR_Gadget"].Properties["Weight"].Name);
            Assert.Equal(Ownership.User, context.Model.Actions["ScoreGadgets"].Ownership);
            Assert.Equal(Resources.NewAction_ActionAlreadyExists, new NewActionViewModel { DataContextConnection = connection, Name = "ScoreGadgets", InvariantFriendlyName = "Again" }.Error);
        }

        /// <summary>
        /// The connections as the shell's start leaves them: the local database open (Processing) and the server
        /// context (Input). The server (SQL Server through the routing service) is not here: the settings' database
        /// opened as a server context stands in for it. The contexts open before the explorer loads WindowsBase.
        /// </summary>
        public static void TheShellsServerConnectionTakesTheExplorersModelChangesAndImpersonationTakesTheOpenContexts(LocalDatabase db)
        {
            var admin = db.Settings.DbClientSettings.UserAccountId;
            var other = Guid.NewGuid();
            AddUser(db.Context, admin, "admin");
            AddUser(db.Context, other, "other");
            StartApplication();
            DaldaViaApplication.Current.ApplicationSettings.ClientDatabaseFilename = new SqlCeConnectionStringBuilder(db.Settings.DbClientSettings.ConnectionString).DataSource;
            DaldaViaApplication.Current.ApplicationSettings.UserAccountId = admin;
            try
            {
                Assert.True(DaldaViaApplication.Current.InitializeDataContext(false, new[] { ConnectionType.Processing, ConnectionType.Input }, new[] { ConnectionType.Processing }));
                var processing = DataContextConnections.ApplicationClient;
                var input = DataContextConnections.ApplicationServer;
                input.CreateSettings = () =>
                {
                    var settings = processing.CreateSettings();
                    settings.DataContextSettings.DataContextType = DataContextType.Server;
                    return settings;
                };
                input.InitializeOrThrow();
                Administer(processing, input, other);
            }
            finally
            {
                DaldaViaApplication.Current.Dispose();
            }
        }

        /// <summary>
        /// The explorer opens on the first connection; the server context is picked in its list (the selection
        /// completes on the synchronization context, here the thread pool's). The entity editor saves there; then the
        /// impersonation command's connections take another user, until it ends.
        /// </summary>
        private static void Administer(DataContextConnection processing, DataContextConnection input, Guid other)
        {
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var explorer = new ObjectExplorerViewModel();
            WaitFor(() => explorer.SelectedDataContextConnection == processing);
            Assert.False(explorer.SelectedDataContextIsServerContext);
            explorer.SelectedDataContextConnection = input;
            WaitFor(() => explorer.SelectedDataContextConnection == input);
            Assert.True(explorer.SelectedDataContextIsServerContext);

            var context = (DataContext)input.DataContext;
            var model = context.GetWritableModel();
            model.Entities.Add(new ModelEntity { Ownership = Ownership.User, Name = "Gadget", InvariantFriendlyName = "Gadget" });
            model.Entities["Gadget"].Properties.Add(new NewModelEntityPropertyModel { ModelEntity = model.Entities["Gadget"], PropertyName = "Weight", InvariantFriendlyName = "Weight", SelectedDataType = typeof(NumericProperty) }.CreateSelectedInstance());
            context.SaveModel(model);
            context.RefreshModel();
            Assert.True(context.Model.Entities["Gadget"].Properties.Contains("Weight"));

            DaldaViaApplication.Current.BeginImpersonate(other, DataContextConnections.Current.Where(d => d.ConnectionType == ConnectionType.SilverlightOut || d.ConnectionType == ConnectionType.Local).ToArray());
            Assert.Equal(new[] { "other", "other" }, new[] { processing, input }.Select(c => c.DataContext.Environment.CurrentUser.GetMember("Username")));
            DaldaViaApplication.Current.EndImpersonate();
            Assert.Equal(new[] { "admin", "admin" }, new[] { processing, input }.Select(c => c.DataContext.Environment.CurrentUser.GetMember("Username")));
        }

        private static void AddUser(DataContext context, Guid userAccountId, string name)
        {
            var account = context.Model.Entities["UserAccount"].CreateEntityObject<EntityObject>(userAccountId, null);
            account.MarkAsNew(true);
            context.SaveObject(account);
            var user = context.Model.Entities["APP_UserDetail"].CreateEntityObject<EntityObject>();
            user.SetMember("Username", name);
            user.RelationIdentifiers["UserAccount"] = userAccountId;
            context.SaveObject(user);
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 500 && !condition(); i++)
            {
                Thread.Sleep(10);
            }

            Assert.True(condition());
        }

        private static void StartApplication()
        {
            IdentifierHelper.CommandLineConfigurationName = "Test";
            DaldaViaApplication.Current.InitializeSettings();
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// Test stand-in for WPF's UIElement, the type of the object explorer's command target (see CreateDialogTests.RunHere).
    /// </summary>
    public class UIElement
    {
    }

    /// <summary>
    /// Test stand-ins for WPF's routed event handler and its arguments, the type of the explorer's focusing handlers.
    /// </summary>
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Test stand-in for WPF's Control, the base of the error dialog the explorer reports to (see CreateDialogTests.RunHere).
    /// </summary>
    public class Control
    {
    }
}
