/*
 * Builds report definitions for list columns inside a separate application domain and checks both
 * the generated XML and the PDF rendered from it. Each InReportDomain call creates a fresh domain,
 * runs one ReportRunner method there through a proxy and unloads the domain, so only strings cross
 * the boundary. The definition text is parsed here with LINQ to XML and queried by local element
 * name, which ignores the report's namespace. Rendering is checked only by the first four bytes of
 * the output, the PDF signature.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Reporting;
using Xunit;

namespace DaldaVia.Tests.Controls
{
    /// <summary>
    /// The print view of a list: the report definition built for its columns, rendered by the report helper. The
    /// controls' assembly names WPF in its attributes, which Mono's XAML reader then fails on, so it is only loaded in
    /// an application domain of its own.
    /// </summary>
    public class ReportDefinitionTests
    {
        /// <summary>
        /// Every call pays for a new domain. Two calls in one test, such as building and then
        /// rendering, run in two separate domains and share nothing but the returned value.
        /// </summary>
        private static T InReportDomain<T>(Func<ReportRunner, T> run)
        {
            var domain = AppDomain.CreateDomain("Reports", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // ReportRunner derives from MarshalByRefObject, so the unwrapped object is a proxy
                // and run executes the method inside the new domain.
                return run((ReportRunner)domain.CreateInstanceAndUnwrap(typeof(ReportRunner).Assembly.FullName, typeof(ReportRunner).FullName));
            }
            finally
            {
                // Unloading in finally also removes the domain when run throws, before the
                // exception reaches the test.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Reads the first Width descendant of each TablixColumn, strips the cm unit and parses the
        /// number with the invariant culture. For example, "4.75cm" becomes 4.75m, while a width
        /// written under the German culture as "4,75cm" would not read back as 4.75.
        /// </summary>
        private static decimal[] ColumnWidths(XDocument definition)
        {
            return definition.Descendants().Where(e => e.Name.LocalName == "TablixColumn")
                .Select(c => decimal.Parse(c.Descendants().First(e => e.Name.LocalName == "Width").Value.Replace("cm", string.Empty), CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void TheDefinitionOfAListRendersToPdf()
        {
            // Built under a German culture, the definition still holds invariant numbers and escaped text.
            var definition = XDocument.Parse(InReportDomain(r => r.Definition(2, true, "Portrait")));
            // Field names follow the columns in order: the two text columns, then the Amount
            // column that the amount flag adds.
            Assert.Equal(new[] { "C1", "C2", "Amount" }, definition.Descendants().Where(e => e.Name.LocalName == "Field").Select(f => (string)f.Attribute("Name")));
            // XDocument.Parse decodes entities. Both this matching value and the parse itself
            // therefore need the ampersand in the title to have been escaped in the definition.
            Assert.Contains(definition.Descendants(), e => e.Name.LocalName == "Value" && e.Value == "Customers & Co");
            // The widths must fit within 19cm, which is 2cm less than the 21cm portrait page width
            // set in Definition.
            Assert.True(ColumnWidths(definition).Sum() <= 19m);

            // The definition crosses back as text into a second domain, where Render fills a table
            // and renders it.
            var pdf = InReportDomain(r => r.Render(definition.ToString()));
            // Render puts the table's name in front of the signature after rendering. The expected
            // prefix therefore needs the helper to leave the table named ReportDataSet rather than
            // Customers.
            Assert.StartsWith("ReportDataSet:%PDF", pdf);
        }

        [Fact]
        public void ATableFilledIntoADataSetRendersToo()
        {
            var definition = InReportDomain(r => r.Definition(2, true, "Portrait"));
            // Only the PDF signature is checked. The difference from the previous test lies in
            // RenderFromDataSet's table, which belongs to a DataSet.
            Assert.StartsWith("%PDF", InReportDomain(r => r.RenderFromDataSet(definition)));
        }

        [Fact]
        public void ColumnsWiderThanAPortraitPageTurnItToLandscapeAndFitItsWidth()
        {
            // With three text columns and no amount, Automatic orientation keeps the 21cm portrait
            // width.
            var narrow = XDocument.Parse(InReportDomain(r => r.Definition(3, false, "Automatic")));
            Assert.Equal("21cm", narrow.Descendants().First(e => e.Name.LocalName == "PageWidth").Value);

            // Twelve text columns exceed the portrait width, so the page turns to landscape and
            // the 29.7cm height becomes the width. Each single column must then stay within
            // 27.7cm, which is 2cm less.
            var wide = XDocument.Parse(InReportDomain(r => r.Definition(12, false, "Automatic")));
            Assert.Equal("29.7cm", wide.Descendants().First(e => e.Name.LocalName == "PageWidth").Value);
            Assert.All(ColumnWidths(wide), w => Assert.True(w <= 27.7m));
        }

        [Fact]
        public void AFilterWithoutValueGivesAnEmptyParameterDefault()
        {
            // A filter whose value is null must still produce a Region report parameter, whose
            // single default Value is an empty string.
            var definition = XDocument.Parse(InReportDomain(r => r.DefinitionWithoutFilterValue()));
            var parameter = definition.Descendants().Single(e => e.Name.LocalName == "ReportParameter" && (string)e.Attribute("Name") == "Region");
            Assert.Equal(string.Empty, parameter.Descendants().Single(e => e.Name.LocalName == "Value").Value);
        }

        /// <summary>
        /// Runs in the report domain: builds the definition for text columns (and an amount) and renders it.
        /// </summary>
        public class ReportRunner : MarshalByRefObject
        {
            /// <summary>
            /// Builds text columns C1 to Cn and, when amount is set, an Amount decimal column
            /// aggregated with Sum, then returns the generated definition text. Enum.Parse takes
            /// the orientation by name and throws ArgumentException on an unknown one.
            /// </summary>
            public string Definition(int textColumns, bool amount, string orientation)
            {
                var columns = Enumerable.Range(1, textColumns).Select(i => new ReportColumn { Name = "C" + i, Header = "Column " + i, DataType = typeof(string), ShowInResult = true }).ToList();
                if (amount)
                {
                    columns.Add(new ReportColumn { Name = "Amount", Header = "Amount", DataType = typeof(decimal), ShowInResult = true, AggregateFunction = "Sum" });
                }

                var configuration = new ReportConfiguration { FontFamily = "Arial", FontSize = 9, Title = "Customers & Co", PageWidth = 21m, PageHeight = 29.7m, PageOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), orientation), WrapMode = WrapMode.Wrap };
                // Set after the configuration is built and just before TransformText, so only the
                // text generation runs under de-DE, whose decimal separator is a comma.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                return new ReportTemplate(columns, new List<ReportGroup>(), new List<FilterValue>(), null, configuration, ReportFormat.Pdf, null).TransformText();
            }

            public string DefinitionWithoutFilterValue()
            {
                var columns = new List<ReportColumn> { new ReportColumn { Name = "C1", Header = "Column 1", DataType = typeof(string), ShowInResult = true } };
                // The filter's Value is null and ShowFilter is set in the configuration below,
                // which is the case the empty-default test checks.
                var filters = new List<FilterValue> { new FilterValue { Name = "Region", Header = "Region", DataType = typeof(string), Value = null } };
                var configuration = new ReportConfiguration { FontFamily = "Arial", FontSize = 9, Title = "Customers", PageWidth = 21m, PageHeight = 29.7m, PageOrientation = PageOrientation.Portrait, WrapMode = WrapMode.Wrap, ShowFilter = true };
                return new ReportTemplate(columns, new List<ReportGroup>(), filters, null, configuration, ReportFormat.Pdf, null).TransformText();
            }

            public string Render(string definition)
            {
                var data = new DataTable("Customers");
                data.Columns.Add("C1");
                data.Columns.Add("C2");
                data.Columns.Add("Amount", typeof(decimal));
                data.Rows.Add("Smith", "London", 12.5m);
                // The table has the three columns that Definition(2, true, ...) declares, and one
                // row.
                var pdf = new ReportHelper().RenderReport("PDF", definition, data);
                // Only four bytes are decoded, which is enough for the %PDF signature.
                return data.TableName + ":" + Encoding.ASCII.GetString(pdf, 0, 4);
            }

            public string RenderFromDataSet(string definition)
            {
                // Tables.Add returns the new table already owned by the DataSet; its columns and
                // row match those in Render.
                var data = new DataSet().Tables.Add("Customers");
                data.Columns.Add("C1");
                data.Columns.Add("C2");
                data.Columns.Add("Amount", typeof(decimal));
                data.Rows.Add("Smith", "London", 12.5m);
                return Encoding.ASCII.GetString(new ReportHelper().RenderReport("PDF", definition, data), 0, 4);
            }
        }
    }
}
