/*
 * Runs imports against a fresh LocalDatabase for each test instance, which Dispose releases.
 * Definition builds a one-sheet import definition as XML text. Import saves an
 * APP_ImportTaskState, passes the definition and the file bytes to a client from
 * ImportServiceClientFactory, waits for it to finish, then reloads the state by its id so that
 * values written during the run are visible. Result decodes the JSON in APP_ImportResult, and
 * Workbook builds xlsx bytes from rows of values. The facts cover csv and xlsx imports, relations
 * matched by name, a missing column, previews and rollback on a bad row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using ClosedXML.Excel;
using DaldaVia.Data;
using DaldaVia.Data.Import;
using DaldaVia.Data.QueryLanguage;
using Newtonsoft.Json;
using Xunit;

namespace DaldaVia.Tests.ImportExport
{
    /// <summary>
    /// Files imported into a local database the way the import dialog runs them: a definition as XAML, the import
    /// client, the task state the client reports to and the import log.
    /// </summary>
    public class ImportTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each fact, so each fact gets its own database.
        /// </summary>
        private readonly LocalDatabase database = new LocalDatabase();

        public void Dispose()
        {
            this.database.Dispose();
        }

        private static string Definition(string sourceProvider, string worksheet, string entity, params ImportColumnDefinition[] columns)
        {
            // Status is the column the import writes each row's outcome into, as the xlsx fact
            // reads back.
            var sheet = new ImportSheetDefinition { SourceWorksheetName = worksheet, TargetModelEntityName = entity, StatusColumnName = "Status" };
            foreach (var column in columns)
            {
                sheet.Columns.Add(column);
            }

            var book = new ImportBookDefinition { SourceProvider = sourceProvider };
            book.Sheets.Add(sheet);
            return book.WriteXML().ToString();
        }

        private EntityObject Import(string definition, byte[] source, string fileName)
        {
            // The task state is saved before the import so that the client can report into it by
            // its ObjectUuid.
            var state = this.database.NewObject("APP_ImportTaskState");
            this.database.Context.SaveObject(state);
            var client = ImportServiceClientFactory.Create(this.database.Context, this.database.Settings.CloneForFork(this.database.Context));
            // Wait blocks until the observable returned by the client completes, so the stored
            // state is final when it is read.
            client.Import(definition, source, fileName, true, state.ObjectUuid, null, "Test", null, null).Wait();
            // The state is selected again rather than reused, because the import updated the
            // stored object.
            return this.database.Context.SelectSingle("From S In APP_ImportTaskState Where S.APP_ImportTaskStateUuid = @Id Select S", new[] { new QueryParameter("Id", state.ObjectUuid) });
        }

        private static ImportResult Result(EntityObject state)
        {
            // The result is kept as bytes holding JSON and is parsed through a JsonTextReader.
            using (var reader = new JsonTextReader(new StreamReader(new MemoryStream((byte[])state.GetMember("APP_ImportResult")))))
            {
                return ImportResult.FromJSON(reader, null);
            }
        }

        private static byte[] Workbook(params object[][] rows)
        {
            using (var workbook = new XLWorkbook())
            using (var stream = new MemoryStream())
            {
                var sheet = workbook.AddWorksheet("Customers");
                for (int r = 0; r < rows.Length; r++)
                {
                    for (int c = 0; c < rows[r].Length; c++)
                    {
                        // ClosedXML rows and columns start at 1, so rows[0] becomes row 1, the
                        // header row.
                        sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                    }
                }

                workbook.SaveAs(stream);
                return stream.ToArray();
            }
        }

        [Fact]
        public void CsvRowsBecomeObjectsWithTheirRelationsFoundByName()
        {
            // Two customers exist before the import, so the Customer column can be matched by
            // Name.
            this.database.Context.SaveObject(this.database.NewObject("Customer", "Name", "Smith"));
            this.database.Context.SaveObject(this.database.NewObject("Customer", "Name", "Jones"));
            // csv sources use the sheet name default. Number is the key, and Customer is resolved
            // by matching the customer's Name.
            var definition = Definition("csv", "default", "Invoice",
                new ImportColumnDefinition { SourceColumnName = "Number", TargetPropertyName = "Number", IsKey = true },
                new ImportColumnDefinition { SourceColumnName = "Customer", TargetPropertyName = "Customer", RelationMatchPath = "Name" });

            // Fields are separated by semicolons, and the first line is the header.
            var state = this.Import(definition, Encoding.UTF8.GetBytes("Number;Customer\nI-1;Smith\nI-2;Jones\n"), "invoices.csv");

            var invoices = this.database.Context.Select("From I In Invoice.Include('Customer') Order By I.Number Select I").ToArray();
            Assert.Equal(new[] { "I-1", "I-2" }, invoices.Select(i => i.GetMember("Number")));
            Assert.Equal("Smith", ((EntityObject)invoices[0].GetMember("Customer")).GetMember("Name"));
            Assert.NotNull(state.GetMember("APP_EndTime"));
            Assert.Equal(2, Result(state).CreatedCounts["default"]);
            // The csv report is plain text, one line per imported data row, numbered from 1.
            Assert.Equal("default: 1 Created.\ndefault: 2 Created.\n", Encoding.UTF8.GetString((byte[])state.GetMember("APP_ReportData")));
        }

        [Fact]
        public void ACsvFileWithoutAMappedColumnFailsWithTheColumnNamed()
        {
            var definition = Definition("csv", "default", "Invoice",
                new ImportColumnDefinition { SourceColumnName = "Number", TargetPropertyName = "Number", IsKey = true });

            // The header says No instead of Number, so the key column cannot be found and no
            // invoice is created.
            var state = this.Import(definition, Encoding.UTF8.GetBytes("No;Customer\nI-1;Smith\n"), "invoices.csv");

            Assert.Empty(this.database.Context.Select("From I In Invoice Select I"));
            var message = Assert.Single(Result(state).Messages);
            Assert.Equal(ImportMessage.Kind.Error, message.Severity);
            Assert.Equal("could not find source column 'Number'", message.Message);
        }

        [Fact]
        public void CsvPreviewStartsAtTheGivenHeaderRowAndASavedPreviewReadsBackWhole()
        {
            var client = ImportServiceClientFactory.Create(this.database.Context, this.database.Settings.CloneForFork(this.database.Context));

            // The dictionary starts the default sheet at row 2. This skips the title line, so the
            // second line becomes the header.
            var preview = client.LoadPreviewData("csv", Encoding.UTF8.GetBytes("Invoices of May\nNumber;Customer\nI-1;Smith\n"), 5, new Dictionary<string, int> { { "default", 2 } }).Wait();
            Assert.Equal(new[] { "Number", "Customer" }, preview.Worksheets.Single().Columns.Select(c => c.Name));
            Assert.Equal(new[] { "Smith" }, preview.Worksheets.Single().Columns.Single(c => c.Name == "Customer").SampleValues);

            // The value Smith; Jones contains the csv separator. The saved file has to keep it as
            // one field for the reload to return it whole.
            var edited = new PreviewWorkbook(new[] { new PreviewWorksheet("default", new[] { new PreviewColumn("Number", new[] { "I-1" }), new PreviewColumn("Customer", new[] { "Smith; Jones" }) }) });
            var saved = client.SavePreviewData("csv", edited).Wait();
            var reloaded = client.LoadPreviewData("csv", saved, 5).Wait();
            Assert.Equal(new[] { "Smith; Jones" }, reloaded.Worksheets.Single().Columns.Single(c => c.Name == "Customer").SampleValues);
        }

        [Fact]
        public void XlsxRowsAreMatchedByKeyAndABadRowIsNamedInTheStatusColumnAndRollsBack()
        {
            var definition = Definition("xlsx", "Customers", "Customer",
                new ImportColumnDefinition { SourceColumnName = "Name", TargetPropertyName = "Name", IsKey = true },
                new ImportColumnDefinition { SourceColumnName = "Amount", TargetPropertyName = "Amount" });
            // Status is only a header here; the import fills that column of the report with row
            // outcomes.
            var good = Workbook(new object[] { "Name", "Amount", "Status" }, new object[] { "Smith", 10 }, new object[] { "Jones", 20 });

            var preview = ImportServiceClientFactory.Create(this.database.Context, this.database.Settings.CloneForFork(this.database.Context)).LoadPreviewData("xlsx", good, 2).Wait();
            // Numeric cells show up as text samples in the preview.
            Assert.Equal(new[] { "10", "20" }, preview.Worksheets.Single().Columns.Single(c => c.Name == "Amount").SampleValues);

            // The first run creates Smith and Jones. The second run updates Smith by the Name key
            // and fails on Brown, whose Amount is not a number.
            this.Import(definition, good, "customers.xlsx");
            var state = this.Import(definition, Workbook(new object[] { "Name", "Amount", "Status" }, new object[] { "Smith", 15 }, new object[] { "Brown", "many" }), "customers.xlsx");

            using (var report = new XLWorkbook(new MemoryStream((byte[])state.GetMember("APP_ReportData"))))
            {
                var status = report.Worksheet("Customers").Column(3);
                Assert.Equal("Updated.", status.Cell(2).GetString());
                // The error names the source column and the address of the cell holding the bad
                // value.
                Assert.Equal("Could not parse decimal in source column Amount: 'B3'", status.Cell(3).GetString());
            }

            // The second run rolled back: Smith keeps the first amount and Brown was not created.
            var customers = this.database.Context.Select("From C In Customer Order By C.Name Select C");
            Assert.Equal(new object[] { "Jones", 20m, "Smith", 10m }, customers.SelectMany(c => new[] { c.GetMember("Name"), c.GetMember("Amount") }));
            // The latest log entry belongs to the failed second run.
            var log = this.database.Context.Select("From L In APP_ImportLog Order By L.APP_ImportDateTime Select L").Last();
            Assert.Equal(false, log.GetMember("APP_Succeeded"));
            Assert.Equal("1: Failed.", log.GetMember("APP_StatusMessage"));
        }
    }
}
