/*
 * Renders a report definition, supplied as text, against ADO.NET tables and returns the finished
 * file as a byte array. The DataTable overload wraps its table in a new DataSet under a fixed name
 * and hands it to the DataSet overload. That overload loads the definition, binds each table by
 * name, adds empty tables for expected sources that were not supplied, and renders in the
 * requested format. The viewer is always cleaned up afterwards, and failures during cleanup are
 * logged instead of thrown.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Reporting.WebForms;
using System.Web;
using System.Web.UI;
using System.IO;
using DaldaVia.Common;
namespace DaldaVia.Windows.Controls.Reporting
{
    /// <summary>
    /// Helper class for rendering a local report.
    /// </summary>
    public class ReportHelper : MarshalByRefObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportHelper"/> class.
        /// </summary>
        public ReportHelper()
        {

        }

        /// <summary>
        /// Renders the report.
        /// </summary>
        /// <param name="format">The format:<br/>
        /// Acceptable rendering extensions correspond to acceptable reporting formats, such as:<br/>
        /// <br/>
        /// PDF (Acrobat)<br/>
        /// JPEG (.jpg) - use PDF instead<br/>
        /// EMF (.emf) - use PDF instead<br/> 
        /// Excel (.xls)<br/>
        /// Word (.doc)<br/>
        /// HTML (.htm, .html)<br/>
        /// TIFF (.tif) - use PDF instead<br/>
        /// XML (.xml)<br/>
        /// CSV (.csv)<br/>
        /// MHTML (.mhtml)<br/>
        /// Excel 2007 (.xlsx)<br/>
        /// Open XML Document Format (.docx)<br/>
        /// PowerPoint (.pptx)<br/>
        /// <br/>
        /// JPEG (.jpg), TIFF (.tif), EMF (.emf) and Excel (.xls) are not recommended anymore because of the poor quality or missing features.
        /// </param>
        /// <param name="reportDefinition">The report definition.</param>
        /// <param name="data">The data.</param>
        public byte[] RenderReport(string format, string reportDefinition, DataTable data)
        {
            DataSet ds = new DataSet();
            // The caller's table is renamed in place, or a copy is used when it already belongs to
            // another DataSet, so the definition's data source must use exactly this name.
            DataTable table = data.DataSet == null ? data : data.Copy();
            table.TableName = "ReportDataSet";
            ds.Tables.Add(table);

            return RenderReport(format, reportDefinition, ds);
        }

        /// <summary>
        /// Renders data to a report with the specified report definition (RDLC) to any format supported by local reporting:
        /// <br/>
        /// PDF (Acrobat)<br/>
        /// JPEG (.jpg) - use PDF instead<br/>
        /// EMF (.emf) - use PDF instead<br/> 
        /// Excel (.xls)<br/>
        /// Word (.doc)<br/>
        /// HTML v1.0 (.htm, .html)<br/>
        /// HTML v4.0 (.htm, .html)<br/>
        /// HTML v3.2 (.htm, .html)<br/>
        /// MHTML (.mhtml)<br/>
        /// TIFF (.tif) - use PDF instead<br/>
        /// CSV (.csv)<br/>
        /// XML (.xml)<br/>
        /// </summary>
        /// <param name="reportDefinition">The report definition.</param>
        /// <param name="data">The data.</param>
        public byte[] RenderReport(string format, string reportDefinition, DataSet data)
        {
            Warning[] warnings;
            string[] streamids;
            string mimeType = string.Empty;
            string encoding = string.Empty;
            string extension = string.Empty;
            // Starts as null so the finally block can tell whether a viewer was ever created.
            ReportViewer rv = null;
            byte[] bytes = null;

            try
            {
                rv = new ReportViewer();
                rv.LocalReport.LoadReportDefinition(new StringReader(reportDefinition));

                // Each table becomes a data source named after its TableName, which must match a
                // source name in the definition to be used.
                foreach (DataTable tbl in data.Tables)
                    rv.LocalReport.DataSources.Add(new ReportDataSource(tbl.TableName, tbl));

                // Example: if the definition expects Orders and Lines but only Orders was
                // supplied, Lines is bound to an empty table named Lines, so rendering does not
                // stop on an unbound source.
                foreach (var missing in rv.LocalReport.GetDataSourceNames().Except(rv.LocalReport.DataSources.Select(ds => ds.Name)))
                    rv.LocalReport.DataSources.Add(new ReportDataSource(missing, new DataTable(missing)));

                // Device info is passed as null, and the MIME type, extension, stream ids and
                // warnings are collected but never returned.
                bytes = rv.LocalReport.Render(format, null, out mimeType, out encoding, out extension, out streamids, out warnings);                
            }
            finally
            {
                try
                {                    
                    if(rv != null)
                    {
                        rv.LocalReport.ReleaseSandboxAppDomain();

                        // When no HTTP request is in progress, a minimal context is assigned
                        // before Dispose so the web control has one; it stays set on the thread
                        // afterwards.
                        if (HttpContext.Current == null)
                        {
                            HttpRequest req = new HttpRequest("dispose", "https://www.reporthost.example", "dispose");
                            HttpResponse res = new HttpResponse(new StringWriter());

                            HttpContext.Current = new HttpContext(req, res);
                        }

                        rv.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Only cleanup failures are caught here; an exception from loading or
                    // rendering still propagates after cleanup, so the return below is reached
                    // only when rendering succeeded.
                    Logger.Write(LogLevel.Warning, ex, "Could not clean up report viewer.");
                }
            }

            return bytes;
        }
    }
}
