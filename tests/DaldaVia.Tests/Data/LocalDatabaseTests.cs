/*
 * Runs against a real SQL Server Compact file. CreateContext creates the database under a unique
 * temporary path and opens a DataContext that installs missing system entities and objects.
 * AddEntity extends the model and saves it, and the tests then save, select, update and delete
 * objects with the query language. Other tests check feature ordering, localized columns, JSON of
 * grouped results and asynchronous selects. The blob tests use a LocalBlobStorage folder beside
 * the database path and remove it in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.JsonConverters;
using DaldaVia.Data.QueryLanguage;
using Newtonsoft.Json;
using Xunit;

namespace DaldaVia.Tests.Data
{
    /// <summary>
    /// A new local database: created, installed, then used for objects and model changes.
    /// </summary>
    public class LocalDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new test class instance, and with it a new path, for each test; Dispose
        /// deletes that file afterwards.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tic");

        public void Dispose()
        {
            File.Delete(this.path);
        }

        /// <summary>
        /// Creates the database at this.path for a new account identifier, then opens a context on
        /// it with the SQL Server Compact 4.0 provider. The caller disposes the returned context.
        /// </summary>
        private DataContext CreateContext()
        {
            var userAccountId = Guid.NewGuid();
            var connectionString = "Data Source=" + this.path;
            SqlCompactDbClient.CreateDatabase(connectionString, userAccountId);
            return DataContext.Create(new DataContextSettings
            {
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings
                {
                    ProviderName = "System.Data.SqlServerCe.4.0",
                    ConnectionString = connectionString,
                    UserAccountId = userAccountId,
                    InstallMissingSystemObjects = true,
                },
            });
        }

        /// <summary>
        /// Adds text properties to the entity of that name, reusing it when the model already has
        /// it and creating a new User-owned entity otherwise. It then saves the model and refreshes
        /// context.Model. When called twice for Project, the second call adds Code beside Title.
        /// </summary>
        private static void AddEntity(DataContext context, string entityName, params string[] textProperties)
        {
            var model = context.GetWritableModel();
            var entity = model.Entities.Contains(entityName) ? model.Entities[entityName] : new ModelEntity { Name = entityName, Ownership = Ownership.User };
            foreach (var name in textProperties)
            {
                entity.Properties.Add(new TextProperty { Name = name, MaxStorageSize = 100, IsNullable = true });
            }

            // Only a newly made entity is added, since an existing one already belongs to the
            // model.
            if (!model.Entities.Contains(entityName))
            {
                model.Entities.Add(entity);
            }

            context.SaveModel(model);
            // RefreshModel lets the tests read the new entity and properties from context.Model
            // right after this call.
            context.RefreshModel();
        }

        [Fact]
        public void ObjectsAreSavedSelectedUpdatedAndDeleted()
        {
            using (var context = this.CreateContext())
            {
                // A system entity is already in the model before any entity is added.
                Assert.True(context.Model.Entities.Contains("UserAccount"));
                AddEntity(context, "Customer", "Name");

                var customer = context.Model.Entities["Customer"].CreateEntityObject<EntityObject>();
                customer.SetMember("Name", "Smith");
                context.SaveObject(customer);
                // Saving the object clears IsNew.
                Assert.False(customer.IsNew);

                const string query = "From X In Customer Where X.Name = @Name Select X";
                // @Name in the query is bound to the QueryParameter named Name.
                var read = context.SelectSingle(query, new[] { new QueryParameter("Name", "Smith") });
                Assert.Equal(customer.ObjectUuid, read.ObjectUuid);

                read.SetMember("Name", "Jones");
                context.SaveObject(read);
                Assert.Equal("Jones", context.Select("From X In Customer Select X").Single().GetMember("Name"));

                context.DeleteObject(read);
                // After DeleteObject the select finds no customer.
                Assert.Empty(context.Select("From X In Customer Select X"));
            }
        }

        [Fact]
        public void AForkOfAContextUnderUserSubstitutionKeepsTheOriginalUser()
        {
            using (var context = this.CreateContext())
            {
                // These settings carry an original user, as under user substitution, and
                // CloneForFork must copy both values into the fork.
                var settings = new DataContextSettings { DbClientSettings = new DbClientSettings(), OriginalUserDetailUuid = Guid.NewGuid(), OriginalUsername = "Administrator" };

                var fork = settings.CloneForFork(context);

                Assert.Equal(settings.OriginalUserDetailUuid, fork.OriginalUserDetailUuid);
                Assert.Equal("Administrator", fork.OriginalUsername);
            }
        }

        [Fact]
        public void InstalledFeaturesAreOrderedForRemovalWithTheirPrerequisiteFirst()
        {
            using (var context = this.CreateContext())
            {
                var prerequisite = new Feature();
                var dependent = new Feature();
                dependent.FeaturePrerequisites.Add(prerequisite.ComponentUuid);
                // Both features are recorded as installed before they are ordered.
                context.DbClient.AddInstalledFeature(prerequisite.ComponentUuid);
                context.DbClient.AddInstalledFeature(dependent.ComponentUuid);

                // The removal reverses this order, so the dependent feature goes first.
                var order = InstallationManager.Create(context).OrderByDependencies(new[] { dependent, prerequisite }, true);
                Assert.Equal(new[] { prerequisite, dependent }, order);
            }
        }

        [Fact]
        public void ABlobOverwrittenWithShorterContentReadsBackOnlyTheNewContent()
        {
            var folder = this.path + ".blobs";
            try
            {
                var storage = new LocalBlobStorage(folder, Guid.NewGuid());
                storage.OpenOrCreateCurrentContainer();
                Guid blobId = Guid.NewGuid(), entityId = Guid.NewGuid(), propertyId = Guid.NewGuid();
                storage.CreateBlob(blobId, entityId, propertyId, new byte[] { 1, 2, 3, 4 });
                // The second CreateBlob reuses the same three identifiers, with two bytes instead
                // of four.
                storage.CreateBlob(blobId, entityId, propertyId, new byte[] { 5, 6 });

                // Reading back 5, 6 rather than 5, 6, 3, 4 shows that no trailing bytes of the
                // longer content remain.
                Assert.Equal(new byte[] { 5, 6 }, storage.GetBlobContent(blobId, entityId, propertyId));
            }
            finally
            {
                // Deleting recursively removes the folder together with whatever the storage
                // created inside it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ABlobOfAnEntityWithoutStoredBlobsReadsAsNone()
        {
            var folder = this.path + ".blobs";
            try
            {
                var storage = new LocalBlobStorage(folder, Guid.NewGuid());
                storage.OpenOrCreateCurrentContainer();

                // Identifiers that were never stored read as null, both synchronously and through
                // the task of the asynchronous call.
                Assert.Null(storage.GetBlobContent(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid()));
                Assert.Null(storage.GetBlobContentAsync(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid()).Result);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SaveModelAddsAnEntityAndAPropertyThatAreStored()
        {
            using (var context = this.CreateContext())
            {
                AddEntity(context, "Project", "Title");
                AddEntity(context, "Project", "Code");
                Assert.True(context.Model.Entities["Project"].Properties.Contains("Code"));

                var project = context.Model.Entities["Project"].CreateEntityObject<EntityObject>();
                project.SetMember("Title", "Build");
                project.SetMember("Code", "B-1");
                context.SaveObject(project);

                var read = context.SelectSingle("From X In Project Select X");
                Assert.Equal("B-1", read.GetMember("Code"));
                Assert.Equal("Build", read.GetMember("Title"));
            }
        }

        [Fact]
        public void APropertyHasNoLocalizedColumnsWhenAnotherPropertyNameOnlyStartsWithItsName()
        {
            using (var context = this.CreateContext())
            {
                // Names begins with Name, the case where a prefix match could mistake Names for a
                // localized column of Name.
                AddEntity(context, "Customer", "Name", "Names");
                var name = (TextProperty)context.Model.Entities["Customer"].Properties["Name"];

                Assert.Empty(context.DbClient.GetExistingLocalizedColumnsForProperty(context.Model.Cultures, name));
                // HasColumnBeenLocalized returns a nullable bool, and Value requires it to be set
                // here.
                Assert.False(context.DbClient.HasColumnBeenLocalized(context.Model.Cultures, name).Value);
            }
        }

        [Fact]
        public void AGroupedSelectResultOfAnAnonymousTypeRoundTripsThroughTheJsonConverters()
        {
            using (var context = this.CreateContext())
            {
                AddEntity(context, "Customer", "Name");
                // Two Smiths and one Jones, so grouping by Name gives counts of 2 and 1.
                foreach (var name in new[] { "Smith", "Smith", "Jones" })
                {
                    var customer = context.Model.Entities["Customer"].CreateEntityObject<EntityObject>();
                    customer.SetMember("Name", name);
                    context.SaveObject(customer);
                }

                // Count() beside C.Name groups by Name, and the result items belong to an
                // anonymous type rather than to Customer.
                var items = context.Select("From C In Customer Select New With { .N = Count(), C.Name }");
                var text = new StringWriter();
                // The anonymous types found in the items are written with them, so the reader can
                // rebuild the items against the model.
                JsonEntityObjectList.Write(new JsonTextWriter(text), context.Model, new JsonEntityObjectList { AnonynmousTypes = JsonEntityObjectList.FindAnonymousTypes(items, context.Model), Items = items });
                var read = JsonEntityObjectList.Read(new JsonTextReader(new StringReader(text.ToString())), context.Model, null);

                // Exactly one anonymous type is read back, named like the entity of the selected
                // items.
                Assert.Equal(items.First().Entity.Name, read.AnonynmousTypes.Single().Name);
                // Sorting the Name:count strings makes the comparison independent of the order of
                // the groups.
                Assert.Equal(new[] { "Jones:1", "Smith:2" }, read.Items.Select(i => i.GetMember("Name") + ":" + i.GetMember("N")).OrderBy(s => s));
            }
        }

        [Fact]
        public void AnAsynchronousSelectHandsItsResultAndStateToTheCallback()
        {
            using (var context = this.CreateContext())
            {
                AddEntity(context, "Customer", "Name");
                var customer = context.Model.Entities["Customer"].CreateEntityObject<EntityObject>();
                context.SaveObject(customer);

                ICollection<EntityObject> items = null;
                string state = null;
                using (var done = new ManualResetEventSlim())
                {
                    // The callback runs when the select ends. EndSelect returns the items and the
                    // state object passed as the last argument, here "list 1".
                    context.BeginSelect("From X In Customer Select X", result => { items = context.EndSelect(result, out state); done.Set(); }, "list 1");
                    // The test waits at most 10 seconds, and reads the items and state set in the
                    // callback only after the event is set.
                    Assert.True(done.Wait(10000));
                }

                Assert.Equal(customer.ObjectUuid, items.Single().ObjectUuid);
                Assert.Equal("list 1", state);
            }
        }
    }
}
