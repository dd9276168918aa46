/*
 * Creates a throwaway SQL Server Compact database file in the temp folder, opens a DataContext on
 * it, and writes into its model the import entities plus Customer and Invoice as targets for
 * import tests. All of the setup happens in the constructor, in a fixed order: create the file,
 * open the context, enter system mode, add the entities, save the model, leave system mode,
 * refresh. NewObject then builds unsaved objects of any entity from name/value pairs. Dispose
 * closes the context first and deletes the file after it.
 */
using System;
using System.IO;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Tests.ImportExport
{
    /// <summary>
    /// A new local database whose model holds the import log and task state of the standard model and two entities to import into.
    /// </summary>
    public sealed class LocalDatabase : IDisposable
    {
        /// <summary>
        /// A new GUID per instance gives each database its own file, so two instances never write
        /// to the same file.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tic");

        public LocalDatabase()
        {
            // The same id goes to the file's creation and to the client settings below, so the
            // context opens on the account the file was made for.
            var userAccountId = Guid.NewGuid();
            var connectionString = "Data Source=" + this.path;
            SqlCompactDbClient.CreateDatabase(connectionString, userAccountId);
            this.Settings = new DataContextSettings
            {
                InstallMissingSystemEntities = true,
                AllowUnsignedScripts = true,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = connectionString,
                    UserAccountId = userAccountId,
                    InstallMissingSystemObjects = true,
                },
            };
            // The context opens before any application entity exists; the two InstallMissing flags
            // let it add the system entities and objects a brand-new file lacks.
            this.Context = DataContext.Create(this.Settings);

            // Application entities are written in system mode, as the installation does.
            this.Context.EnableSystemMode();
            // Every entity below is added to this writable model and persisted only by the single
            // SaveModel call at the end, after all relations are wired.
            var model = this.Context.GetWritableModel();
            var definition = Entity(model, "APP_ImportDefinition", "APP_ImportDefinitionName");
            definition.Properties.Add(new BinaryProperty { Name = "APP_TemplateFile", IsNullable = true });
            // Each name after the entity name becomes a nullable text property of up to 200
            // characters (see Entity below).
            var log = Entity(model, "APP_ImportLog", "APP_ReportFileName", "APP_ReportMimeType", "APP_SourceFileName", "APP_SourceMimeType", "APP_StatusMessage");
            log.Properties.Add(new DateTimeProperty { Name = "APP_ImportDateTime", IsNullable = true });
            log.Properties.Add(new GuidProperty { Name = "APP_ImportTaskId", IsNullable = true });
            log.Properties.Add(new BooleanProperty { Name = "APP_Succeeded", IsNullable = true });
            log.Properties.Add(new BooleanProperty { Name = "APP_IsTestImport", IsNullable = true });
            log.Properties.Add(new NumericProperty { Name = "APP_ReportFileSize", Precision = 18, IsNullable = true });
            log.Properties.Add(new NumericProperty { Name = "APP_SourceFileSize", Precision = 18, IsNullable = true });
            log.Properties.Add(new BinaryProperty { Name = "APP_ReportFile", IsNullable = true });
            log.Properties.Add(new BinaryProperty { Name = "APP_Source", IsNullable = true });
            // Both this relation and the APP_UserDetail relation below use the back-reference name
            // APP_ImportLogs, each on a different target entity.
            log.Relations.Add(new Relation { Name = "APP_Definition", Target = definition, BackReferenceName = "APP_ImportLogs", IsNullable = true });
            var user = Entity(model, "APP_UserDetail", "APP_Username");
            // UserAccount is looked up in the model before SaveModel, so it has to come from the
            // system entities the context installed when it opened.
            user.Relations.Add(new Relation { Name = "APP_UserAccount", Target = model.Entities["UserAccount"], BackReferenceName = "APP_UserDetails", IsNullable = true });
            log.Relations.Add(new Relation { Name = "APP_UserDetail", Target = user, BackReferenceName = "APP_ImportLogs", IsNullable = true });
            var state = Entity(model, "APP_ImportTaskState", "APP_CurrentWorksheet");
            state.Properties.Add(new NumericProperty { Name = "APP_MaxWorksheetRows", Precision = 10, IsNullable = true });
            state.Properties.Add(new NumericProperty { Name = "APP_CurrentRow", Precision = 10, IsNullable = true });
            state.Properties.Add(new DateTimeProperty { Name = "APP_BeginTime", IsNullable = true });
            state.Properties.Add(new DateTimeProperty { Name = "APP_EndTime", IsNullable = true });
            state.Properties.Add(new BinaryProperty { Name = "APP_ImportResult", IsNullable = true });
            state.Properties.Add(new BinaryProperty { Name = "APP_ReportData", IsNullable = true });

            // Customer and Invoice lack the APP_ prefix, so Entity gives them User ownership;
            // Amount holds up to 10 digits, 2 of them after the decimal point.
            var customer = Entity(model, "Customer", "Name");
            customer.Properties.Add(new NumericProperty { Name = "Amount", Precision = 10, Scale = 2, IsNullable = true });
            var invoice = Entity(model, "Invoice", "Number");
            invoice.Relations.Add(new Relation { Name = "Customer", Target = customer, BackReferenceName = "Invoices", IsNullable = true });
            // The model is saved while still in system mode; system mode is left only after that.
            this.Context.SaveModel(model);
            this.Context.DisableSystemMode();
            // The refresh makes Context.Model show the saved entities, which NewObject reads.
            this.Context.RefreshModel();
        }

        public DataContextSettings Settings { get; private set; }

        public DataContext Context { get; private set; }

        /// <summary>
        /// Arguments alternate between member name and value, e.g. NewObject("Customer", "Name",
        /// "A", "Amount", 5m) sets Name and then Amount. An odd count fails at namesAndValues[i +
        /// 1] with an IndexOutOfRangeException. The object is returned without being saved.
        /// </summary>
        public EntityObject NewObject(string entityName, params object[] namesAndValues)
        {
            var entityObject = this.Context.Model.Entities[entityName].CreateEntityObject<EntityObject>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                entityObject.SetMember((string)namesAndValues[i], namesAndValues[i + 1]);
            }

            return entityObject;
        }

        public void Dispose()
        {
            this.Context.Dispose();
            File.Delete(this.path);
        }

        /// <summary>
        /// Adds the entity to the model before returning it, so callers can keep adding properties
        /// and relations to the same instance.
        /// </summary>
        private static ModelEntity Entity(Model model, string name, params string[] textProperties)
        {
            var entity = new ModelEntity { Name = name, Ownership = name.StartsWith("APP_") ? Ownership.ApplicationSpecific : Ownership.User };
            foreach (var property in textProperties)
            {
                entity.Properties.Add(new TextProperty { Name = property, MaxStorageSize = 200, IsNullable = true });
            }

            model.Entities.Add(entity);
            return entity;
        }
    }
}
