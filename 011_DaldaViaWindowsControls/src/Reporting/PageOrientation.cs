/*
 * Page orientation options for report output, offering an automatic choice alongside portrait and
 * landscape.
 */
namespace DaldaVia.Windows.Controls.Reporting
{
	public enum PageOrientation
	{
		Automatic,
		Portrait,
		Landscape
	}
}
