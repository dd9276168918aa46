/*
 * Checks three export paths: a list of entity objects poured into an xlsx template, a localizer's
 * texts written to a workbook, and model entities written as Python scripts that are then run
 * against a local database. The template facts build their workbook in memory with ClosedXML, hand
 * it to XlsxExporter2, and open the output through Read. The script facts call the generators on
 * one StringBuilder in a set order: preamble, entity, optionally a localizer, then end. They then
 * execute the script, refresh the model and compare the recreated entity with its source.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ClosedXML.Excel;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export.Excel;
using DaldaVia.Data.Export.Model;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Scripting;
using DaldaVia.Data.Security;
using Xunit;

namespace DaldaVia.Tests.ImportExport
{
    /// <summary>
    /// A list exported into an xlsx template, localizations exported to a workbook, and a model entity written as a Python script.
    /// </summary>
    public class ExportTests
    {
        /// <summary>
        /// Wraps exported bytes in a stream so that ClosedXML can open them as a workbook for the
        /// assertions.
        /// </summary>
        private static XLWorkbook Read(byte[] data)
        {
            return new XLWorkbook(new MemoryStream(data));
        }

        [Fact]
        public void AListFillsTheTemplateRowOfATemplate()
        {
            var model = new Model();
            var customer = new ModelEntity { Name = "Customer", Ownership = Ownership.User };
            customer.Properties.Add(new TextProperty { Name = "Name", MaxStorageSize = 50 });
            // The Customer column is expected to show the buyer's Name, which is the display
            // property set here.
            customer.DefaultDisplayPropertyName = "Name";
            model.Entities.Add(customer);
            var invoice = new ModelEntity { Name = "Invoice", Ownership = Ownership.User };
            invoice.Properties.Add(new TextProperty { Name = "Number", MaxStorageSize = 20 });
            invoice.Properties.Add(new NumericProperty { Name = "Total", Precision = 10, Scale = 2 });
            invoice.Relations.Add(new Relation { Name = "Customer", Target = customer, BackReferenceName = "Invoices" });
            model.Entities.Add(invoice);
            // Creates three invoices, I-1 to I-3. Each has its own buyer named after the index
            // (Customer 0 to Customer 2) and a Total of 10, 20 or 30.
            var invoices = new[] { "I-1", "I-2", "I-3" }.Select((number, i) =>
            {
                var buyer = customer.CreateEntityObject<EntityObject>();
                buyer.SetMember("Name", "Customer " + i);
                var o = invoice.CreateEntityObject<EntityObject>();
                o.SetMember("Number", number);
                o.SetMember("Total", 10m * (i + 1));
                o.SetMember("Customer", buyer);
                return o;
            }).ToArray();

            byte[] template;
            using (var workbook = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = workbook.AddWorksheet("Invoices");
                sheet.Cell("A1").Value = "Number";
                // Row 2 is the template row: each bracketed expression is evaluated per object,
                // and D2 is plain text that is copied as it stands. The range is named TemplateRow
                // so the exporter can find it. Row 1 is a header, and row 3 is a footer that has
                // to move down.
                sheet.Cell("A2").Value = "[=Current.Number]";
                sheet.Cell("B2").Value = "[=Current.Total * 2]";
                sheet.Cell("C2").Value = "[=Current.Customer]";
                sheet.Cell("D2").Value = "paid";
                sheet.Cell("A3").Value = "Sum";
                sheet.Range("A2:D2").AddToNamed("TemplateRow");
                workbook.SaveAs(stream);
                template = stream.ToArray();
            }

            var progress = 0;
            // The callback receives progress counts, and its last value must be 3, one per
            // exported object. The empty BoundCell array adds no bound cells.
            using (var result = Read(XlsxExporter2.Export(template, invoices, new BoundCell[0], i => progress = i, CancellationToken.None)))
            {
                var sheet = result.Worksheet("Invoices");
                Assert.Equal(new[] { "I-1", "I-2", "I-3" }, Enumerable.Range(2, 3).Select(r => sheet.Cell(r, 1).GetString()));
                // Row 4 holds the third invoice: its Total of 30 times 2 gives 60.
                Assert.Equal(60m, sheet.Cell(4, 2).GetValue<decimal>());
                // Row 3 holds the second invoice, whose buyer was made with index 1.
                Assert.Equal("Customer 1", sheet.Cell(3, 3).GetString());
                Assert.Equal("paid", sheet.Cell(4, 4).GetString());
                // The Sum footer moves from row 3 to row 5, because the one template row became
                // three rows.
                Assert.Equal("Sum", sheet.Cell(5, 1).GetString());
                // The TemplateRow name is gone after filling.
                Assert.Null(result.NamedRange("TemplateRow"));
            }

            Assert.Equal(3, progress);
        }

        [Fact]
        public void ACellOfTheTemplateRowThatHoldsNoTextKeepsTheLaterValuesInTheirColumns()
        {
            var invoice = new ModelEntity { Name = "Invoice", Ownership = Ownership.User };
            invoice.Properties.Add(new TextProperty { Name = "Number", MaxStorageSize = 20 });
            // The entity is added to a model before any object is created from it.
            new Model().Entities.Add(invoice);
            var o = invoice.CreateEntityObject<EntityObject>();
            o.SetMember("Number", "I-1");

            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet("Invoices");
                sheet.Cell("A2").Value = "[=Current.Number]";
                // B2 holds a number rather than text. The expected result reads it back as empty,
                // while C2's text stays in column C.
                sheet.Cell("B2").Value = 5;
                sheet.Cell("C2").Value = "paid";
                sheet.Range("A2:C2").AddToNamed("TemplateRow");

                // FillWorkBook changes the open workbook in place; null is passed here for the
                // progress callback.
                XlsxExporter2.FillWorkBook(workbook, new[] { o }, new BoundCell[0], null, CancellationToken.None);

                Assert.Equal(new[] { "I-1", "", "paid" }, Enumerable.Range(1, 3).Select(c => sheet.Cell(2, c).GetString()));
            }
        }

        [Fact]
        public void LocalizationsAreExportedOnePathPerRowAndOneCulturePerColumn()
        {
            var localizer = new DefaultLocalizer();
            localizer.GenericKeys["List.Title"]["en"] = "Title";
            var customer = localizer.Entities["USR_Customer"];
            customer.FriendlyName["en"] = "Customer";
            customer.FriendlyName["de"] = "Kunde";
            // The property gets only a German text, so its row leaves the en column empty.
            customer.Properties["USR_Name"].FriendlyName["de"] = "Name";

            using (var workbook = Read(LocalizationExporter.ExportToWorkbook(localizer)))
            {
                // Each used row of the Entities sheet is joined over its first three cells: a path
                // made of element names and the text kind, then en, then de.
                var rows = workbook.Worksheet("Entities").RowsUsed().Select(r => string.Join("|", r.Cells(1, 3).Select(c => c.GetString()))).ToArray();
                Assert.Equal(new[] { "|en|de", "USR_Customer -> FriendlyName|Customer|Kunde", "USR_Customer -> USR_Name -> FriendlyName||Name" }, rows);
                Assert.Equal("Title", workbook.Worksheet("GenericKeys").Cell(2, 2).GetString());
                // The workbook is expected to hold these six sheets in this order, including
                // sheets for kinds this localizer has no texts for.
                Assert.Equal(new[] { "GenericKeys", "Entities", "EntityViews", "Actions", "NamedSetDefinitions", "Permissions" }, workbook.Worksheets.Select(w => w.Name));
            }
        }

        [Fact]
        public void TheScriptOfAModelEntityRecreatesItInAnotherDatabase()
        {
            // A fresh ElementGuid lets the test check that the script carries the entity's
            // identity into the other database.
            var project = new ModelEntity { Name = "Project", InvariantFriendlyName = "Project", Ownership = Ownership.User, ElementGuid = Guid.NewGuid() };
            project.Properties.Add(new TextProperty { Name = "Title", InvariantFriendlyName = "Title", MaxStorageSize = 80, IsNullable = true });
            project.Properties.Add(new NumericProperty { Name = "Budget", InvariantFriendlyName = "Budget", Precision = 12, Scale = 2, IsNullable = true });
            project.ValidationRules.Add(new ValidationRule { Name = "BudgetGiven", InvariantFriendlyName = "Budget given", Condition = "Current.Budget > 0", Message = "A budget is needed" });
            project.Permissions.Add(new Permission { Name = "ReadAll", InvariantFriendlyName = "Read all", AccessType = PermissionType.Read | PermissionType.Update, Condition = "True" });
            var localizer = new DefaultLocalizer();
            localizer.Entities["USR_Project"].FriendlyName["de"] = "Projekt";

            var script = new StringBuilder();
            // Both generators append to the same StringBuilder. The localizer part is written
            // after WriteModelEntity and before WriteEnd, so it is part of the one script that
            // runs.
            var generator = new ModelEntityPythonGenerator(script);
            generator.WritePreamble("model");
            generator.WriteModelEntity(project, project.Name, "model");
            var localizerGenerator = new LocalizerPythonGenerator(script);
            localizerGenerator.WritePreamble("localizer");
            localizerGenerator.WriteEntityLocalizer("localizer", localizer.Entities["USR_Project"]);
            generator.WriteEnd("model");
            Assert.Contains("localizer.Entities[\"USR_Project\"].FriendlyName[\"de\"] = '''Projekt'''", script.ToString());
            // The script is expected to refer to the enum member None through getattr.
            Assert.Contains("\"DefaultAggregateFunction\" : getattr(DefaultAggregateFunction, \"None\")", script.ToString());

            using (var database = new LocalDatabase())
            {
                // Running the script creates the entity. RefreshModel is needed before the new
                // entity can be looked up in Context.Model.
                database.Context.ExecuteScript(ExecutionInfo.FromString(script.ToString()));
                database.Context.RefreshModel();

                var created = database.Context.Model.Entities["Project"];
                Assert.Equal(project.ElementGuid, created.ElementGuid);
                Assert.Equal(80, ((TextProperty)created.Properties["Title"]).MaxStorageSize);
                Assert.Equal(2, ((NumericProperty)created.Properties["Budget"]).Scale);
                Assert.Equal("Current.Budget > 0", created.ValidationRules["BudgetGiven"].Condition);
                Assert.Equal(PermissionType.Read | PermissionType.Update, created.Permissions["ReadAll"].AccessType);
                // Saving an object and selecting it back shows that the entity's storage exists,
                // not only its model element.
                var saved = database.NewObject("Project", "Title", "Build", "Budget", 5m);
                database.Context.SaveObject(saved);
                Assert.Equal("Build", database.Context.SelectSingle("From P In Project Select P").GetMember("Title"));
            }
        }

        [Fact]
        public void QuotesAndBackslashesSurviveTheScriptOfAModelEntity()
        {
            // These texts hold single quotes and, in the message, a backslash before n. The
            // assertions expect each to come back exactly, so the backslash sequence must not be
            // read as an escape.
            var task = new ModelEntity { Name = "Task", InvariantFriendlyName = "Task", Ownership = Ownership.User, ElementGuid = Guid.NewGuid() };
            task.Properties.Add(new TextProperty { Name = "State", InvariantFriendlyName = "State", MaxStorageSize = 20, IsNullable = true, DefaultValueExpression = "'open'" });
            task.ValidationRules.Add(new ValidationRule { Name = "StateGiven", InvariantFriendlyName = "State given", Condition = "Current.State <> 'x'", Message = @"Give a state such as 'open' or 'C:\new'" });
            task.Permissions.Add(new Permission { Name = "ReadAll", InvariantFriendlyName = "Read all", AccessType = PermissionType.Read, Condition = "True", Message = "Only for the 'owner'" });

            var script = new StringBuilder();
            var generator = new ModelEntityPythonGenerator(script);
            generator.WritePreamble("model");
            generator.WriteModelEntity(task, task.Name, "model");
            generator.WriteEnd("model");

            using (var database = new LocalDatabase())
            {
                database.Context.ExecuteScript(ExecutionInfo.FromString(script.ToString()));
                database.Context.RefreshModel();

                var created = database.Context.Model.Entities["Task"];
                Assert.Equal("'open'", created.Properties["State"].DefaultValueExpression);
                Assert.Equal(@"Give a state such as 'open' or 'C:\new'", created.ValidationRules["StateGiven"].Message);
                Assert.Equal("Only for the 'owner'", created.Permissions["ReadAll"].Message);
            }
        }
    }
}
