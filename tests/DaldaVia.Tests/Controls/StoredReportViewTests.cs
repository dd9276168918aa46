/*
 * Creates a SQL Server Compact file under a unique temporary path, adds a Report entity to the
 * model and saves two objects. One of them is found through the XPath built from its entity name
 * and uuid, then deleted. The final select shows that only the other object remains.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// A list's stored report view is removed through the path of its identifier (entity and uuid).
    /// </summary>
    public class StoredReportViewTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each run gets its own file, which Dispose
        /// deletes again.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tic");

        public void Dispose()
        {
            File.Delete(this.path);
        }

        [Fact]
        public void TheObjectOfAnIdentifierIsFoundByItsPathAndDeleted()
        {
            var userAccountId = Guid.NewGuid();
            var connectionString = "Data Source=" + this.path;
            // The database file must exist before the context opens it, and the same account
            // identifier goes into both.
            SqlCompactDbClient.CreateDatabase(connectionString, userAccountId);
            using (var context = DataContext.Create(new DataContextSettings
            {
                InstallMissingSystemEntities = true,
                DbClientSettings = new DbClientSettings { ProviderName = "System.Data.SqlServerCe.4.0", ConnectionString = connectionString, UserAccountId = userAccountId, InstallMissingSystemObjects = true },
            }))
            {
                var model = context.GetWritableModel();
                var entity = new ModelEntity { Name = "Report", Ownership = Ownership.User };
                entity.Properties.Add(new TextProperty { Name = "Title", MaxStorageSize = 100, IsNullable = true });
                model.Entities.Add(entity);
                context.SaveModel(model);
                // RefreshModel after SaveModel lets context.Model contain the new Report entity
                // used below.
                context.RefreshModel();

                var kept = context.Model.Entities["Report"].CreateEntityObject<EntityObject>();
                kept.SetMember("Title", "Kept");
                context.SaveObject(kept);
                var removed = context.Model.Entities["Report"].CreateEntityObject<EntityObject>();
                removed.SetMember("Title", "Removed");
                context.SaveObject(removed);

                // The path has the form /Entity[@EntityUuid='uuid'], with the uuid attribute named
                // after the entity.
                var xpath = XPath.GetPath(new KeyValuePair<string, Guid>("Report", removed.ObjectUuid));
                Assert.Equal("/Report[@ReportUuid='" + removed.ObjectUuid + "']", xpath);

                var found = context.ExecuteSoloXPath<EntityObject>(xpath);
                Assert.Equal("Removed", found.GetMember("Title"));
                found.Delete();
                // SubmitChanges writes the deletion before the select below reads the entity
                // again.
                context.SubmitChanges();

                Assert.Equal(new[] { "Kept" }, System.Linq.Enumerable.Select(context.Select("From X In Report Select X"), o => (string)o.GetMember("Title")));
            }
        }
    }
}
