/*
 * Exercises the data model built in code through xUnit facts. Most facts start from a fresh model
 * made by CreateModel, so no state is shared between them. They check naming by ownership prefix,
 * change tracking into pending create, delete and update operations, validation messages per rule
 * family, view configuration kept as XAML, localization along a culture fallback chain and entity
 * objects that implement interfaces. The interface scan runs in a separate AppDomain that is
 * unloaded afterwards. Later facts cover value conversion, copies without permissions, removal
 * from a collection by prefixed name, the dependent-entity search, flatness of multi-part
 * durations and the embedded install resources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xaml;
using DaldaVia.Data;
using DaldaVia.Data.Database.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using Xunit;

namespace DaldaVia.Tests.DataModel
{
    /// <summary>
    /// The model built in code: names and ownership, tracking, validation, XAML, localization, entity interfaces.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Builds two user-owned entities: Customer, with a text Name of storage size 50, and
        /// Order, with a numeric Amount of precision 10 and scale 2 and a Customer relation whose
        /// back reference is Orders. The relation targets the customer object itself, so customer
        /// must exist before the relation is made. Each call returns new objects, so a fact may
        /// change them freely.
        /// </summary>
        private static Model CreateModel()
        {
            var model = new Model();
            var customer = new ModelEntity { Name = "Customer", InvariantFriendlyName = "Customer", Ownership = Ownership.User };
            customer.Properties.Add(new TextProperty { Name = "Name", InvariantFriendlyName = "Name", MaxStorageSize = 50 });
            model.Entities.Add(customer);
            var order = new ModelEntity { Name = "Order", InvariantFriendlyName = "Order", Ownership = Ownership.User };
            order.Properties.Add(new NumericProperty { Name = "Amount", InvariantFriendlyName = "Amount", Precision = 10, Scale = 2 });
            order.Relations.Add(new Relation { Name = "Customer", InvariantFriendlyName = "Customer", Target = customer, BackReferenceName = "Orders" });
            model.Entities.Add(order);
            return model;
        }

        [Fact]
        public void ModelBuiltInCodeNamesItsElementsAndTracksChanges()
        {
            var model = CreateModel();
            // The lookup uses the bare name; the later lookup by USR_Customer shows that the
            // collection resolves both forms to the same entity.
            var customer = model.Entities["Customer"];
            var name = customer.Properties["Name"];

            // The ownership gives the prefix; members take the ownership of their user entity.
            Assert.Equal("USR_Customer", customer.Name);
            Assert.Equal("Customer", customer.NonPrefixedName);
            Assert.Equal("USR_Name", name.Name);
            // Adding a property to an entity sets its Parent, and FindAncestor walks up that
            // parent chain until it reaches the model.
            Assert.Same(customer, name.Parent);
            Assert.Same(model, name.FindAncestor<Model>());
            Assert.Contains(name, customer.Children);
            Assert.Same(customer, model.Entities["USR_Customer"]);

            // Tracking is switched on only after the model is built, so the initial entities and
            // properties queue nothing; only the changes below are recorded.
            model.TrackChanges = true;
            var email = new TextProperty { Name = "Email", MaxStorageSize = 100 };
            customer.Properties.Add(email);
            // The new property is changed right after it is added, and the later DoesNotContain
            // check relies on that: this edit must fold into the email's create rather than appear
            // as an update.
            email.MaxStorageSize = 200;
            // Removing by bare name queues a delete that keeps the former parent in ParentElement,
            // because the removed property's own Parent becomes null, as asserted below.
            customer.Properties.Remove("Name");
            var operations = model.PendingOperations.PendingOperations;
            Assert.Contains(operations, o => o is CreateOperation && o.Element == email);
            Assert.Contains(operations, o => o is DeleteOperation && o.Element == name && ((DeleteOperation)o).ParentElement == customer);
            Assert.Null(name.Parent);

            // Changes of a created element fold into its create; others are queued as updates.
            Assert.DoesNotContain(operations, o => o is UpdateOperation && o.Element == email);
            // The customer existed before tracking started, so this rename is expected as an
            // UpdateOperation that names the changed property.
            customer.InvariantFriendlyName = "Client";
            Assert.Contains(operations, o => o is UpdateOperation && o.Element == customer && ((UpdateOperation)o).PropertyName == "InvariantFriendlyName");

            // Underscores and digits after the first character are accepted, while the second
            // string, which starts with a digit and holds a space, is rejected.
            Assert.True(ModelElement.IsValidIdentifier("Customer_2"));
            Assert.False(ModelElement.IsValidIdentifier("2 Customers"));
            // The APP_ prefix is stripped as well, not only the USR_ prefix used elsewhere in the
            // file.
            Assert.Equal("Order", ModelElement.StripOwnershipPrefix("APP_Order"));
        }

        [Fact]
        public void ValidationReportsEachRuleFamily()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"];
            var order = model.Entities["Order"];
            // A property named Customer on the Customer entity triggers the message about sharing
            // the declaring entity's name.
            customer.Properties.Add(new TextProperty { Name = "Customer", MaxStorageSize = 10 });
            // Clearing the relation's back reference yields the BackReferenceName message, which
            // the final assertion also finds in order.Error.
            order.Relations["Customer"].BackReferenceName = null;
            // Points at a list that does not exist, which produces the DefaultListName message.
            order.DefaultListName = "NoSuchList";
            // The condition ends after a comparison operator, so it cannot be parsed and is
            // reported as having syntax errors.
            order.ValidationRules.Add(new ValidationRule { Name = "AmountRule", Condition = "Current.Amount >" });
            // The logical relation gets a target but no Condition, which the
            // LogicalRelation.Condition message covers.
            order.LogicalRelations.Add(new LogicalRelation { Name = "Similar", Target = customer });
            var de = new Culture { Name = "de" };
            var en = new Culture { Name = "en" };
            model.Cultures.Add(de);
            model.Cultures.Add(en);
            // A culture that falls back to itself is expected to produce the
            // Culture.FallbackCulture message, and this culture setup also a Model.Cultures
            // message.
            de.SetFallbackCulture(de);

            IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
            // Messages are collected into the list passed by reference. ToString renders each one
            // as type and property, a colon, then the text, which the StartsWith checks depend on.
            // The relation's missing back reference is expected under ModelEntity, not Relation.
            model.Validate(ref messages, true);
            var texts = messages.Select(m => m.ToString()).ToList();

            Assert.Contains(texts, t => t.Contains("must not have the same name as the declaring entity type"));
            Assert.Contains(texts, t => t.StartsWith("ModelEntity.BackReferenceName:") && t.Contains("has no BackReferenceName"));
            Assert.Contains(texts, t => t.StartsWith("ModelEntity.DefaultListName:"));
            Assert.Contains(texts, t => t.StartsWith("ValidationRule.Condition:") && t.Contains("syntax errors"));
            Assert.Contains(texts, t => t.StartsWith("LogicalRelation.Condition:"));
            Assert.Contains(texts, t => t.StartsWith("Culture.FallbackCulture:"));
            Assert.Contains(texts, t => t.StartsWith("Model.Cultures:"));

            // The element's own findings are its IDataErrorInfo error.
            Assert.Contains("no BackReferenceName", order.Error);
        }

        [Fact]
        public void ViewConfigurationIsKeptAsXaml()
        {
            // An entity view keeps its form as markup and reads the view objects from it.
            var view = new EntityView
            {
                Name = "OrderForm",
                ConfigurationMarkup = @"<Form xmlns='clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data' ModelEntityName='USR_Order' Width='400'>
  <Tab Header='Main'><Section Header='General'><SectionColumn>
    <TextCell Content='Number' MaxLength='20' />
    <DateTimeCell Content='Date' ShowTime='True' DateSelectionMode='Day' />
  </SectionColumn></Section></Tab>
</Form>",
            };
            // Reading Configuration parses ConfigurationMarkup. The xmlns maps the elements to the
            // view classes, and attribute strings such as Width='400' and ShowTime='True' become
            // the typed values asserted below.
            var form = (Form)view.Configuration;
            Assert.Equal("USR_Order", form.ModelEntityName);
            Assert.Equal(400d, form.Width);
            // The form nests Tab, Section and SectionColumn with one child at each level here, so
            // Single is used all the way down to the field list.
            var fields = form.Tabs.Single().Sections.Single().SectionColumns.Single().Fields;
            Assert.Equal(20, ((TextCell)fields[0]).MaxLength);
            Assert.True(((DateTimeCell)fields[1]).ShowTime);
            Assert.Equal(DateSelectionMode.Day, ((DateTimeCell)fields[1]).DateSelectionMode);

            // Setting a configuration writes it back as markup.
            form.Header = "Order";
            // Assigning Configuration serializes the form back into ConfigurationMarkup. The
            // checks expect attributes written with double quotes and the DateTimeCell kept in the
            // round trip.
            view.Configuration = form;
            Assert.Contains("Header=\"Order\"", view.ConfigurationMarkup);
            Assert.Contains("<DateTimeCell", view.ConfigurationMarkup);
        }

        [Fact]
        public void ModelIsLocalizedAlongTheFallbackChain()
        {
            var model = CreateModel();
            var customer = model.Entities["Customer"];
            var rule = new ValidationRule { Name = "NameMustBeSet", Condition = "Current.USR_Name <> Null", Message = "The name must be set." };
            customer.ValidationRules.Add(rule);
            // Builds an English localization from the model's invariant friendly names and the
            // rule's message. A German entity name is then added by hand so that a second culture
            // exists.
            var english = InvariantFriendlyNameToLocalizationUpgrade.RetrieveLocalizationFromModel(model, "en");
            english.Entities[customer.Name].FriendlyName["de"] = "Kunde";

            // Each culture travels as its own JSON document.
            var localizer = new DefaultLocalizer();
            // Each culture is serialized to its own JSON document and read back into the
            // localizer; the third argument tells FromJson which culture the document holds.
            foreach (var culture in english.Cultures)
            {
                DefaultLocalizerJsonSerializer.FromJson(localizer, DefaultLocalizerJsonSerializer.ToJson(english, culture), culture);
            }

            // The map gives each culture's fallback: de-AT falls back to de, and de falls back to
            // en. The German entity name is therefore found for de-AT through de. The property has
            // no German text, so it resolves on to en and yields Name.
            var manager = new DefaultLocalizationManager(localizer, new Dictionary<string, string> { { "de-AT", "de" }, { "de", "en" } });
            Assert.Equal("Kunde", manager.GetLocalizedFriendlyName(customer, new CultureInfo("de-AT")));
            Assert.Equal("Customer", manager.GetLocalizedFriendlyName(customer, new CultureInfo("en")));
            Assert.Equal("Name", manager.GetLocalizedFriendlyName(customer.Properties["Name"], new CultureInfo("de-AT")));
            // The visitor collects the localized message of the element that accepts it, keyed by
            // culture.
            var visitor = new LocalizationVisitor(localizer);
            rule.Accept(visitor);
            Assert.Equal("The name must be set.", visitor.Message["en"]);

            var friendlyName = localizer.Entities[customer.Name].FriendlyName;
            Assert.True(friendlyName.ContainsCulture("de"));
            // Removing a culture is recorded in DeletedCultures until ClearDirtyFlag resets the
            // tracked changes.
            friendlyName.RemoveCulture("de");
            Assert.Equal(new[] { "de" }, friendlyName.DeletedCultures);
            friendlyName.ClearDirtyFlag();
            Assert.Empty(friendlyName.DeletedCultures);
        }

        [Fact]
        public void EntityObjectsImplementTheEntityInterfaces()
        {
            var model = CreateModel();
            var sickLeave = new ModelEntity { Name = "SickLeave", Ownership = Ownership.User };
            sickLeave.Properties.Add(new DateTimeProperty { Name = "BeginTime", IsNullable = false });
            sickLeave.Properties.Add(new DateTimeProperty { Name = "EndTime", IsNullable = false });
            sickLeave.Properties.Add(new CalculatedProperty { Name = "DurationInHours", Formula = "(Current.EndTime - Current.BeginTime) * 24" });
            model.Entities.Add(sickLeave);
            // Registering IDuration by its full type name lets CreateEntityObject return an object
            // typed as that interface, whose BeginTime and EndTime map to the properties of the
            // same names.
            sickLeave.AddImplementedInterface(typeof(IDuration).FullName);

            var leave = sickLeave.CreateEntityObject<IDuration>();
            leave.BeginTime = new DateTime(2020, 3, 2, 8, 0, 0);
            leave.EndTime = new DateTime(2020, 3, 2, 20, 0, 0);

            // The value is set through the interface and read back through GetMember, which shows
            // that both reach the same stored member.
            Assert.Equal(new DateTime(2020, 3, 2, 8, 0, 0), ((EntityObject)leave).GetMember("BeginTime"));
            Assert.Equal(new DateTime(2020, 3, 2, 20, 0, 0), leave.EndTime);

            IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
            // With IDuration implemented by matching properties, validation is expected to report
            // nothing.
            sickLeave.Validate(ref messages, true);
            Assert.Empty(messages);

            // Only interfaces marked as ModelEntityInterface that declare nothing but properties qualify.
            sickLeave.ImplementedInterfaces.Add(new ModelEntityInterface { InterfaceType = typeof(IDisposable) });
            sickLeave.Validate(ref messages, true);
            Assert.Contains(messages, m => m.PropertyName == "InterfaceType");
        }

        /// <summary>
        /// The mark makes this interface a candidate for the assembly scan in InterfaceScan; the
        /// fact below looks it up by its full name.
        /// </summary>
        [ModelEntityInterface]
        public interface IRegisteredByScan
        {
            string Label { get; set; }
        }

        /// <summary>Scans in a domain of its own: the UI assemblies it loads name WPF, which Mono's XAML reader fails on.</summary>
        public class InterfaceScan : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the domain it was created in: it registers the types of the test
            /// assembly, then reports whether DynamicTypeProvider's interface table has the given
            /// name. Because the class derives from MarshalByRefObject, the caller talks to it
            /// through a proxy, and the registration stays in that domain.
            /// </summary>
            public bool Registers(string interfaceName)
            {
                DaldaVia.UI.Common.DataModel.Programmability.RegisterTypes(typeof(ModelTests).Assembly);
                return DynamicTypeProvider.InterfaceTypes.ContainsKey(interfaceName);
            }
        }

        [Fact]
        public void TheEntityInterfacesOfAnAssemblyAreRegisteredByItsScan()
        {
            // The new domain copies the current setup so it can load the same assemblies;
            // unloading it in finally discards whatever the scan registered.
            var domain = AppDomain.CreateDomain("Scan", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // CreateInstanceAndUnwrap returns a proxy to an InterfaceScan that lives in the
                // new domain.
                var scan = (InterfaceScan)domain.CreateInstanceAndUnwrap(typeof(InterfaceScan).Assembly.FullName, typeof(InterfaceScan).FullName);
                Assert.True(scan.Registers(typeof(IRegisteredByScan).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void PropertiesConvertAndCheckValuesByTheirSettings()
        {
            // A non-nullable property refuses null, also as a database null or an empty text.
            Assert.Throws<MemberNullException>(() => new BooleanProperty { Name = "Done", IsNullable = false }.Convert(null));
            // When the property is nullable, an empty string converts to null instead of throwing.
            Assert.Null(new BooleanProperty { Name = "Done", IsNullable = true }.Convert(string.Empty));
            Assert.Throws<MemberNullException>(() => new GuidProperty { Name = "Key", IsNullable = false }.Convert(DBNull.Value));

            // A value whose integer part exceeds the digits Precision and Scale leave does not fit, also at a precision above 28.
            var amount = new NumericProperty { Name = "Amount", Precision = 30, Scale = 5 };
            string error;
            // Precision 30 and scale 5 leave 25 integer digits. This value has 27 digits before
            // the point, so it fails, while 1.5 fits.
            Assert.False(amount.ValidateValue(100000000000000000000000000m, out error));
            Assert.True(amount.ValidateValue(1.5m, out error));
        }

        [Fact]
        public void CopiesWithoutPermissionsGrantNoneOfTheSource()
        {
            // The Name property and the order's Customer relation each get a read permission, so
            // both have enabled read permissions before they are copied.
            var model = CreateModel();
            var name = model.Entities["Customer"].Properties["Name"];
            var customer = model.Entities["Order"].Relations["Customer"];
            name.Permissions.Add(new DaldaVia.Data.Security.Permission { Name = "ReadName", AccessType = DaldaVia.Data.Security.PermissionType.Read });
            customer.Permissions.Add(new DaldaVia.Data.Security.Permission { Name = "ReadCustomer", AccessType = DaldaVia.Data.Security.PermissionType.Read });
            Assert.NotEmpty(name.EnabledReadPermissions);
            Assert.NotEmpty(customer.EnabledReadPermissions);

            // With these arguments, ShallowCopy is expected to give copies without any enabled
            // read permission, for a property and for a relation alike.
            Assert.Empty(name.ShallowCopy("NameFilter", PersistBehavior.None, Ownership.None, true, true).EnabledReadPermissions);
            Assert.Empty(customer.ShallowCopy("CustomerFilter", PersistBehavior.None, Ownership.None, true, true).EnabledReadPermissions);
        }

        [Fact]
        public void RemovingAnItemRemovesThatItemBesideItsPrefixedNamesake()
        {
            // Two items share the name Note: one has no ownership, and the other is user-owned and
            // so is prefixed.
            var properties = new ModelCollection<ModelProperty>();
            var note = new TextProperty { Name = "Note" };
            var userNote = new TextProperty { Name = "Note", Ownership = Ownership.User };
            properties.Add(note);
            properties.Add(userNote);

            // A bare name resolves to the prefixed item; the item itself is removed as it is.
            Assert.Same(userNote, properties["Note"]);
            // Removing by object takes out the unprefixed note and leaves only the user-owned one.
            properties.Remove(note);
            Assert.Equal(new ModelProperty[] { userNote }, properties);
        }

        [Fact]
        public void DependentEntitiesReachedOnTwoPathsAreFoundOnce()
        {
            var model = new Model();
            var project = new ModelEntity { Name = "Project", Ownership = Ownership.User };
            var task = new ModelEntity { Name = "Task", Ownership = Ownership.User };
            var booking = new ModelEntity { Name = "Booking", Ownership = Ownership.User };
            model.Entities.Add(project);
            model.Entities.Add(task);
            model.Entities.Add(booking);
            task.Relations.Add(new Relation { Name = "Project", Target = project, BackReferenceName = "Tasks" });
            booking.Relations.Add(new Relation { Name = "Task", Target = task, BackReferenceName = "Bookings" });
            // Booking relates to Project both directly and through Task, so there are two paths
            // from Project to Booking.
            booking.Relations.Add(new Relation { Name = "Project", Target = project, BackReferenceName = "Bookings" });

            // Booking depends on Project through Task and directly.
            var dependents = project.FindDependentModelEntities(e => true).ToList();
            Assert.Equal(2, dependents.Count);
            Assert.Equal(2, dependents.Single(d => d.Key == booking).Value.Count);
        }

        [Fact]
        public void PartsGivenOutOfOrderAreNotFlat()
        {
            // Two one-hour parts with a gap between them. Given in time order the multi-duration
            // is flat; given reversed it is not, so the order of the parts decides the result.
            var morning = new Duration(new DateTime(2020, 3, 2, 8, 0, 0), new DateTime(2020, 3, 2, 9, 0, 0));
            var noon = new Duration(new DateTime(2020, 3, 2, 11, 0, 0), new DateTime(2020, 3, 2, 12, 0, 0));
            Assert.True(new MultiDuration(new IDuration[] { morning, noon }).Flat);
            Assert.False(new MultiDuration(new IDuration[] { noon, morning }).Flat);
        }

        [Fact]
        public void InstallResourcesNameExistingStepsAndBatches()
        {
            var assembly = typeof(Model).Assembly;
            // Loads a manifest resource of the data assembly as XAML and casts its root to
            // InstallationGroup; the stream is disposed once loading has read it.
            InstallationGroup Load(string name)
            {
                using (var stream = assembly.GetManifestResourceStream(name))
                {
                    return (InstallationGroup)XamlServices.Load(stream);
                }
            }

            var templates = typeof(InstallSystemObjectsTemplates);
            // The steps must be SystemObjectInstall components. Each ContentTemplate name, and
            // each non-empty MatchCriteriaQuery name, must resolve to a method of
            // InstallSystemObjectsTemplates that takes one string.
            var steps = Load("DaldaVia.Data.Database.Install.InstallSystemObjects.xaml").Components.Cast<SystemObjectInstall>().ToList();
            // The first step is pinned by its component identifier, so the order of steps in the
            // resource matters.
            Assert.Equal(new Guid("65c47852-eea9-4926-942d-dec052c80e4b"), steps[0].ComponentUuid);
            Assert.All(steps.Select(s => s.ContentTemplate).Concat(steps.Select(s => s.MatchCriteriaQuery).Where(q => q.Length > 0)), name =>
                Assert.NotNull(templates.GetMethod(name, new[] { typeof(string) })));
            Assert.Contains(steps, s => s.ComponentUuid == SystemComponentUuids.LogicalRelations);

            // Each batch names a type and a method in the data assembly, and both must resolve;
            // the first batch must call InstallDead.
            var batches = Load("DaldaVia.Data.Database.Install.InstallSystemEntities.xaml").Components.Cast<CompiledInstallationComponent>().ToList();
            Assert.All(batches, b => Assert.NotNull(assembly.GetType(b.TypeName).GetMethod(b.MethodName)));
            Assert.Equal("InstallDead", batches[0].MethodName);
        }
    }
}
