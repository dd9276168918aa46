namespace DaldaVia.Windows.Controls
{
	/// <summary>
	/// Enumeration that contains the supported report formats.
	/// </summary>
	public enum ReportFormat
	{
		/// <summary>
		/// Portable document format.
		/// </summary>
		Pdf,

		/// <summary>
		/// MS Word document format.
		/// </summary>
		Word,

		/// <summary>
		/// MS Excel document format.
		/// </summary>
		Excel,

		/// <summary>
		/// MS Word document format.
		/// </summary>
		WordOpenXML,

		/// <summary>
		/// MS Excel document format.
		/// </summary>
		ExcelOpenXML
	}
}
