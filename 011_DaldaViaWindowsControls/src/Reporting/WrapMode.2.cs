namespace DaldaVia.Windows.Controls.Reporting
{
	/// <summary>
	/// Contains the supported wrap modes that can be applied on a report table.
	/// </summary>
	public enum WrapMode
	{
		/// <summary>
		/// Each report item is wrapped within the current item cell.
		/// </summary>
		Wrap,

		/// <summary>
		/// The text for each report item is truncated.
		/// </summary>
		Truncate,

		/// <summary>
		/// Auto fits the table to fill the entire report page.
		/// </summary>
		AutoFit
	}
}
