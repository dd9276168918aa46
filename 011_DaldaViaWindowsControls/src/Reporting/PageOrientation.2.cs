namespace DaldaVia.Windows.Controls.Reporting
{
	/// <summary>
	/// Enumeration that contains the supported orientations of a page.
	/// </summary>
	public enum PageOrientation
	{
		/// <summary>
		/// The orientation is determined automatically.
		/// </summary>
		Automatic,

		/// <summary>
		/// The page is orientated as "tall".
		/// </summary>
		Portrait,

		/// <summary>
		/// The page is orientated as "long".
		/// </summary>
		Landscape
	}
}
