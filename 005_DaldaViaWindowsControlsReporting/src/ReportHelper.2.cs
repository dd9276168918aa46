using System;
using System.Data;
using System.IO;
using System.Web;

using Microsoft.Reporting.WebForms;

using DaldaVia.Common;

namespace DaldaVia.Windows.Controls.Reporting {
	public class ReportHelper : MarshalByRefObject {
		public ReportHelper() {
		}

		public byte[] RenderReport(string format, string reportDefinition, DataTable data) {
			// wrap datatable into dataset object
			DataSet ds = new DataSet();
			// The table is renamed so the report's data source named "ReportDataSet" binds to it;
			// the caller's table is changed in place.
			data.TableName = "ReportDataSet";
			ds.Tables.Add(data.DataSet == null ? data : data.Copy());

			return this.RenderReport(format, reportDefinition, ds);
		}

		public byte[] RenderReport(string format, string reportDefinition, DataSet data) {
			byte[] bytes = null;

			string mimeType = String.Empty;
			string encoding = String.Empty;
			string extension = String.Empty;
			string[] streams;

			Warning[] warnings;

			// local reportviewer to render the report on server side
			ReportViewer reportViewer = null;

			try {
				// create the report viewer object
				reportViewer = new ReportViewer();
				reportViewer.LocalReport.LoadReportDefinition(new StringReader(reportDefinition));
				foreach (DataTable dt in data.Tables) {
					// Each table binds to the report data source whose name equals its TableName,
					// so unmatched names leave that source unfilled.
					reportViewer.LocalReport.DataSources.Add(new ReportDataSource(dt.TableName, dt));
				}
				bytes = reportViewer.LocalReport.Render(format, null, out mimeType, out encoding, out extension, out streams, out warnings);
			} finally {
				try {
					if (reportViewer != null) {
						// Frees the sandbox app domain the local report was processed in; this
						// runs before Dispose so it happens even if the context setup or Dispose
						// below throws.
						reportViewer.LocalReport.ReleaseSandboxAppDomain();

						// if there is no HTTPContext, we need to fake one!
						// code that misses this fails with NullReferenceException
						if (HttpContext.Current == null) {
							var request = new HttpRequest("dispose", "https://www.reports.example", "dispose");
							var response = new HttpResponse(new StringWriter());
							HttpContext.Current = new HttpContext(request, response);
						}

						// dispose the reportviewer
						(reportViewer as IDisposable).Dispose();
					}
				} catch (Exception ex) {
					// Cleanup errors are logged, not thrown, so rendered bytes are still returned.
					Logger.Write(LogLevel.Error, ex, "Could not clean up report viewer.");
				}
			}

			return bytes;
		}

	} //end ReportHelper
} //end namespace
