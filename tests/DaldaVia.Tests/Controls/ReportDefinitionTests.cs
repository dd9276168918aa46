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
    /// The print view of a list: the report definition built for its columns, rendered by the report helper.
    /// </summary>
    public class ReportDefinitionTests
    {
        private static ReportConfiguration Configuration(PageOrientation orientation)
        {
            return new ReportConfiguration { FontFamily = "Arial", FontSize = 9, Title = "Customers & Co", PageWidth = 21m, PageHeight = 29.7m, PageOrientation = orientation, WrapMode = WrapMode.Wrap };
        }

        private static List<ReportColumn> Columns(int count)
        {
            return Enumerable.Range(1, count).Select(i => new ReportColumn { Name = "C" + i, Header = "Column " + i, DataType = typeof(string), ShowInResult = true }).ToList();
        }

        private static XDocument Definition(ReportTemplate template)
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return XDocument.Parse(template.TransformText());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        private static decimal[] ColumnWidths(XDocument definition)
        {
            return definition.Descendants().Where(e => e.Name.LocalName == "TablixColumn")
                .Select(c => decimal.Parse(c.Descendants().First(e => e.Name.LocalName == "Width").Value.Replace("cm", string.Empty), CultureInfo.InvariantCulture)).ToArray();
        }

        [Fact]
        public void TheDefinitionOfAListRendersToPdf()
        {
            var columns = Columns(2);
            columns.Add(new ReportColumn { Name = "Amount", Header = "Amount", DataType = typeof(decimal), ShowInResult = true, AggregateFunction = "Sum" });
            var template = new ReportTemplate(columns, new List<ReportGroup>(), new List<FilterValue>(), null, Configuration(PageOrientation.Portrait), ReportFormat.Pdf, null);

            // Built under a German culture, the definition still holds invariant numbers and escaped text.
            var definition = Definition(template);
            Assert.Equal(new[] { "C1", "C2", "Amount" }, definition.Descendants().Where(e => e.Name.LocalName == "Field").Select(f => (string)f.Attribute("Name")));
            Assert.Contains(definition.Descendants(), e => e.Name.LocalName == "Value" && e.Value == "Customers & Co");
            Assert.True(ColumnWidths(definition).Sum() <= 19m);

            var data = new DataTable("Customers");
            data.Columns.Add("C1");
            data.Columns.Add("C2");
            data.Columns.Add("Amount", typeof(decimal));
            data.Rows.Add("Smith", "London", 12.5m);
            var pdf = new ReportHelper().RenderReport("PDF", definition.ToString(), data);

            Assert.Equal("ReportDataSet", data.TableName);
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
        }

        [Fact]
        public void ColumnsWiderThanAPortraitPageTurnItToLandscapeAndFitItsWidth()
        {
            var narrow = new ReportTemplate(Columns(3), new List<ReportGroup>(), new List<FilterValue>(), null, Configuration(PageOrientation.Automatic), ReportFormat.Pdf, null);
            Assert.DoesNotContain("29.7cm</PageWidth>", narrow.TransformText());

            var wide = new ReportTemplate(Columns(12), new List<ReportGroup>(), new List<FilterValue>(), null, Configuration(PageOrientation.Automatic), ReportFormat.Pdf, null);
            var definition = Definition(wide);
            Assert.Contains("29.7cm", definition.Descendants().First(e => e.Name.LocalName == "PageWidth").Value);
            Assert.All(ColumnWidths(definition), w => Assert.True(w <= 27.7m));
        }
    }
}
