/*
 * Sets how report columns handle text wider than the column: wrap and grow, cut at the defined
 * width, or fit the column to its content.
 */
namespace DaldaVia.Windows.Controls.Reporting
{
	public enum WrapMode
	{
		/// <summary>
		/// Textwrap aktivieren. Die Spaltenbreite vergrößert sich mit dem Text automatisch
		/// </summary>
		Wrap,
		/// <summary>
		/// Text wird abgeschnitten auf die im Definitionsbereich angegebene Spaltenbreite
		/// </summary>
		Truncate,
		/// <summary>
		/// Breite der Spalte wird automatisch an den enthaltenen Inhalt angepasst
		/// </summary>
		AutoFit
	} 
}
