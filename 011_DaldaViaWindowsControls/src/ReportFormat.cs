/*
 * Export formats a report can be produced in.
 */
namespace DaldaVia.Windows.Controls
{
	public enum ReportFormat
	{
		Pdf,
		Word,
		Excel,
		WordOpenXML,
		ExcelOpenXML
	}
}
