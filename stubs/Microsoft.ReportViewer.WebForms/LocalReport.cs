// Stand-in for the ReportViewer local report renderer (a renderer is out of reach): "PDF" renders a blank one-page PDF so the caller's flow runs; any other format throws LocalProcessingException (inner NotSupportedException), which callers already report.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer : IDisposable
    {
        public LocalReport LocalReport { get; } = new LocalReport();

        public void Dispose() { }
    }

    public class LocalReport
    {
        private string definition;

        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        public void LoadReportDefinition(TextReader report)
        {
            definition = report.ReadToEnd();
        }

        /// <summary>The names of the data sets the loaded definition declares.</summary>
        public IList<string> GetDataSourceNames()
        {
            return XDocument.Parse(definition).Descendants().Where(e => e.Name.LocalName == "DataSet")
                .Select(e => (string)e.Attribute("Name")).Where(n => n != null).ToList();
        }

        /// <summary>
        /// The data sources and device info are ignored here; ReportViewer renders the loaded
        /// definition with them.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            if (!string.Equals(format, "PDF", StringComparison.OrdinalIgnoreCase))
                throw new LocalProcessingException("An error occurred during local report processing.", new NotSupportedException("The report renderer is not available here; only blank PDF output is produced."));
            mimeType = "application/pdf";
            encoding = null;
            fileNameExtension = "pdf";
            streams = new string[0];
            warnings = new Warning[0];
            return BlankPdf();
        }

        /// <summary>
        /// Does nothing here; ReportViewer releases the sandbox application domain it renders in.
        /// </summary>
        public void ReleaseSandboxAppDomain() { }

        private static byte[] BlankPdf()
        {
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            int xref = pdf.Length;
            pdf.AppendFormat("xref\n0 {0}\n0000000000 65535 f \n", objects.Length + 1);
            foreach (var offset in offsets) pdf.AppendFormat("{0:D10} 00000 n \n", offset);
            pdf.AppendFormat("trailer\n<< /Size {0} /Root 1 0 R >>\nstartxref\n{1}\n%%EOF\n", objects.Length + 1, xref);
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource> { }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class Warning { }

    /// <summary>Serializable: the callers render in a separate application domain.</summary>
    [Serializable]
    public class LocalProcessingException : Exception
    {
        public LocalProcessingException(string message, Exception innerException) : base(message, innerException) { }

        protected LocalProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
