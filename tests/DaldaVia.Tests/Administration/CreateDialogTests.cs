using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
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
            using (var db = new LocalDatabase())
            {
                try
                {
                    typeof(CreateDialogSession).GetMethod(test).Invoke(null, new object[] { db.Context });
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
        public static void ExplorerDialogsRefuseNamesTheModelHoldsAndAcceptNewOnes(DataContext context)
        {
            StartApplication();
            var connection = new DataContextConnection { Name = "Local", ConnectionType = ConnectionType.Database, DataContext = context };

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

        public static void PropertyRelationAndValidationFromTheEntityEditorDialogsAreStoredWithTheEntity(DataContext context)
        {
            StartApplication();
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

        private static void StartApplication()
        {
            IdentifierHelper.CommandLineConfigurationName = "Test";
            DaldaViaApplication.Current.InitializeSettings();
        }
    }
}
