/*
 * Exercises entity objects against an in-memory model that is never saved to a database. The tests
 * cover setting and reading members and relations, validation and member permissions, undo and
 * redo through a change tracker, cloning and JSON round trips. Every test builds its objects from
 * the Customer and Order entities of CreateModel, linked by the Order's Customer relation. The
 * JSON tests write with EntityObjectJsonConverter into a StringWriter and read the text back
 * against the same model, so identifiers and related objects can be compared with the originals.
 */
using System;
using System.IO;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.JsonConverters;
using DaldaVia.Data.Security;
using Newtonsoft.Json;
using Xunit;

namespace DaldaVia.Tests.Data
{
    public class EntityObjectTests
    {
        /// <summary>
        /// Customer has a required Name of at most 10 characters and an optional Amount with
        /// precision 10 and scale 2. Order has an optional Number and a nullable Customer relation
        /// whose back reference is named Orders.
        /// </summary>
        private static Model CreateModel()
        {
            var model = new Model();
            var customer = new ModelEntity { Name = "Customer", Ownership = Ownership.User };
            customer.Properties.Add(new TextProperty { Name = "Name", MaxStorageSize = 10, IsNullable = false });
            customer.Properties.Add(new NumericProperty { Name = "Amount", Precision = 10, Scale = 2, IsNullable = true });
            model.Entities.Add(customer);
            var order = new ModelEntity { Name = "Order", Ownership = Ownership.User };
            order.Properties.Add(new TextProperty { Name = "Number", MaxStorageSize = 20, IsNullable = true });
            order.Relations.Add(new Relation { Name = "Customer", Target = customer, BackReferenceName = "Orders", IsNullable = true });
            model.Entities.Add(order);
            return model;
        }

        [Fact]
        public void MembersAndRelationsAreSetReadAndTracked()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"].CreateEntityObject<EntityObject>();
            var order = model.Entities["Order"].CreateEntityObject<EntityObject>();
            // An object created from the entity starts out new, before any save.
            Assert.True(customer.IsNew);

            customer.SetMember("Name", "Smith");
            // The indexer sets a member just as SetMember does.
            customer["Amount"] = 12.5m;
            order.SetMember("Customer", customer);
            Assert.Equal("Smith", customer.GetMember("Name"));
            Assert.Equal(12.5m, customer.GetMember("Amount"));
            Assert.Same(customer, order.GetMember("Customer"));
            // Setting a related object also records its uuid in RelationIdentifiers under the
            // relation name.
            Assert.Equal(customer.ObjectUuid, order.RelationIdentifiers["Customer"]);
            // A member that has been set reports Changed.
            Assert.Equal(MemberStatus.Changed, customer.GetMemberStatus("Name"));

            // Only the identifier known: the relation gives the Guid.
            var other = Guid.NewGuid();
            order.SetMember("Customer", other);
            Assert.Equal(other, order.GetMember("Customer"));

            // "longer than ten" has 15 characters, over Name's maximum of 10, so setting it throws
            // ArgumentException. Reading an unknown member name throws MissingMemberException.
            Assert.Throws<ArgumentException>(() => customer.SetMember("Name", "longer than ten"));
            Assert.Throws<MissingMemberException>(() => customer.GetMember("NoSuchMember"));
        }

        [Fact]
        public void PermissionsAndValidation()
        {
            var customer = CreateModel().Entities["Customer"].CreateEntityObject<EntityObject>();

            // A required member that is not set fails validation.
            customer.SetMember("Name", null);
            // Name is not nullable, so a null value fails Validate, and one of the error messages
            // names the member.
            Assert.False(customer.Validate(out var errors, out var rules, null));
            Assert.Contains(errors, e => e.Contains("Name"));
            customer.SetMember("Name", "Smith");
            Assert.True(customer.Validate(out errors, out rules, null));

            // Without read permission on its members, reading them fails; ignoring permissions reads them.
            for (int i = 0; i < customer.MemberPermissions.Length; i++)
            {
                // Every member gets Insert and Update but not Read.
                customer.MemberPermissions[i] = PermissionType.Insert | PermissionType.Update;
            }

            // The entity-level Write check passes with Insert and Update alone, while the member
            // read check fails.
            Assert.True(customer.HasEntityPermission(PermissionType.Write));
            Assert.False(customer.HasReadPermission("Name"));
            Assert.Throws<SecurityException>(() => customer.GetMember("Name"));
            // The second argument, true, reads the member past the permission check and returns
            // the value set before the permissions changed.
            Assert.Equal("Smith", customer.GetMember("Name", true));
        }

        [Fact]
        public void ChangeTrackerUndoesAndRedoes()
        {
            var customer = CreateModel().Entities["Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("Name", "Smith");
            var tracker = new ChangeTracker();
            // The tracker receives the object after Name is already Smith, so Smith is the state
            // the undo steps return to.
            tracker.Add(customer);

            customer.SetMember("Name", "Jones");
            customer.MarkAsDeleted();
            Assert.True(tracker.HasChanges());

            // Undo takes back the latest change first, the deletion, then the rename to Jones;
            // Redo reapplies the rename.
            tracker.Undo();
            Assert.False(customer.IsDeleted);
            tracker.Undo();
            Assert.Equal("Smith", customer.GetMember("Name"));
            tracker.Redo();
            Assert.Equal("Jones", customer.GetMember("Name"));
            tracker.Undo();
            tracker.Undo();
            Assert.True(customer.IsDeleted);
            Assert.False(customer.IsNew);
        }

        [Fact]
        public void CloneCopiesMembersAndRelationsIntoANewObject()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"].CreateEntityObject<EntityObject>();
            var order = model.Entities["Order"].CreateEntityObject<EntityObject>();
            order.SetMember("Number", "A-1");
            order.SetMember("Customer", customer);

            // Clone() gives the copy a new uuid, marks it new, and copies the members as Changed
            // along with the relation identifiers.
            var copy = order.Clone();
            Assert.NotEqual(order.ObjectUuid, copy.ObjectUuid);
            Assert.True(copy.IsNew);
            Assert.Equal("A-1", copy.GetMember("Number"));
            Assert.Equal(MemberStatus.Changed, copy.GetMemberStatus("Number"));
            Assert.Equal(customer.ObjectUuid, copy.RelationIdentifiers["Customer"]);
            // With the arguments true and false the relation identifier is not copied and reads
            // null. With false alone the copy keeps the original's uuid.
            Assert.Null(order.Clone(true, false).RelationIdentifiers["Customer"]);
            Assert.Equal(order.ObjectUuid, order.Clone(false).ObjectUuid);
        }

        [Fact]
        public void JsonConverterRoundTripsObjectsWithTheirRelations()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("Name", "Smith");
            var order = model.Entities["Order"].CreateEntityObject<EntityObject>();
            order.SetMember("Number", "A-1");
            order.SetMember("Customer", customer);

            var text = new StringWriter();
            // Writing the order also writes its related customer, which the reader rebuilds from
            // the text together with its Name.
            EntityObjectJsonConverter.WriteHomogenousEntityObjectArray(new[] { order }, new JsonTextWriter(text), new System.Collections.Generic.HashSet<Guid>());
            // The reader returns a sequence; Single requires it to hold exactly the one order
            // written.
            var read = EntityObjectJsonConverter.ReadHomogenousEntityObjectArray(new JsonTextReader(new StringReader(text.ToString())), model, null, null).Single();

            Assert.Equal(order.ObjectUuid, read.ObjectUuid);
            Assert.Equal("A-1", read.GetMember("Number"));
            // The read object is new, as the unsaved original was.
            Assert.True(read.IsNew);
            var readCustomer = (EntityObject)read.GetMember("Customer");
            Assert.Equal(customer.ObjectUuid, readCustomer.ObjectUuid);
            Assert.Equal("Smith", readCustomer.GetMember("Name"));
        }

        [Fact]
        public void JsonConverterKeepsTheBackReferenceOfARelatedObjectToItsParent()
        {
            var model = CreateModel();
            // LastOrder makes the link run both ways, customer to order and order back to
            // customer, so writing the customer reaches an order that points back at it.
            model.Entities["Customer"].Relations.Add(new Relation { Name = "LastOrder", Target = model.Entities["Order"], BackReferenceName = "LastOrderOf", IsNullable = true });
            var customer = model.Entities["Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("Name", "Smith");
            var order = model.Entities["Order"].CreateEntityObject<EntityObject>();
            order.SetMember("Customer", customer);
            customer.SetMember("LastOrder", order);

            var text = new StringWriter();
            EntityObjectJsonConverter.WriteEntityObject(customer, new JsonTextWriter(text), new System.Collections.Generic.HashSet<Guid>());
            // The dictionaries of entities by name and objects by uuid both start empty for this
            // read.
            var read = EntityObjectJsonConverter.ReadEntityObject(new JsonTextReader(new StringReader(text.ToString())), new System.Collections.Generic.Dictionary<string, ModelEntityBase>(), model, null, new System.Collections.Generic.Dictionary<Guid, EntityObject>());

            // The order is read inside its customer, so it holds the customer by identifier.
            Assert.Equal(customer.ObjectUuid, ((EntityObject)read.GetMember("LastOrder")).RelationIdentifiers["Customer"]);
        }

        [Fact]
        public void JsonConverterKeepsNullItemsAndStopsAtTruncatedInput()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"].CreateEntityObject<EntityObject>();
            customer.SetMember("Name", "Smith");

            // A null entry beside an object is written as null and read back as null.
            var text = new StringWriter();
            EntityObjectJsonConverter.WriteHomogenousEntityObjectArray(new[] { customer, null }, new JsonTextWriter(text), new System.Collections.Generic.HashSet<Guid>());
            var read = EntityObjectJsonConverter.ReadHomogenousEntityObjectArray(new JsonTextReader(new StringReader(text.ToString())), model, null, null).ToList();
            // A count of two shows that the null entry is kept as an item rather than dropped.
            Assert.Equal(2, read.Count);
            Assert.Equal(customer.ObjectUuid, read[0].ObjectUuid);
            Assert.Null(read[1]);

            // Environment data that ends before its closing brace fails instead of reading forever.
            var reading = System.Threading.Tasks.Task.Run(() => JsonEnvironmentResult.ReadEnvironmentResult(new JsonTextReader(new StringReader("{\"Other\": 1")), model, null));
            // ContinueWith yields a task that completes whether reading fails or not, so Wait
            // returns true within 10 seconds instead of throwing the fault. IsFaulted then
            // confirms that reading failed.
            Assert.True(reading.ContinueWith(t => { }).Wait(10000));
            Assert.True(reading.IsFaulted);
        }

        /// <summary>
        /// A DynamicObject subclass whose constructor receives property values by name. Title is a
        /// reference type and Count a nullable int, the two kinds that the null assignment covers.
        /// </summary>
        private class Settings : DaldaVia.Data.DynamicObject
        {
            public Settings(System.Collections.Generic.IDictionary<object, object> properties) : base(properties) { }
            public string Title { get; set; }
            public int? Count { get; set; }
        }

        [Fact]
        public void HelpersAcceptNullsAndEmptySets()
        {
            // Null values are assigned to reference and nullable properties.
            var settings = new Settings(new System.Collections.Generic.Dictionary<object, object> { { "Title", null }, { "Count", null } });
            Assert.Null(settings.Title);
            Assert.Null(settings.Count);

            // A set built without a DataContext has no results and enumerates as empty.
            Assert.Empty(NamedSet.Create(new NamedSetDefinition(), null, null));

            // A null permission entry in a localization file is skipped.
            var localizer = new DaldaVia.Data.Localization.Default.DefaultLocalizer();
            DaldaVia.Data.Localization.Default.DefaultLocalizerJsonSerializer.FromJson(localizer,
                Newtonsoft.Json.Linq.JObject.Parse("{\"Entities\": {\"Customer\": {\"Permissions\": {\"Edit\": null, \"View\": {\"ErrorMessage\": \"No\"}}}}}"), "de");
            // Only the View entry and its German error message are read back; the null Edit entry
            // is passed over without an exception.
            Assert.Equal("No", localizer.Entities["Customer"].Permissions["View"].ErrorMessage["de"]);
        }
    }
}
