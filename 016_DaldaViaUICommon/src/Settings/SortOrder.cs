/*
 * Picks whether sorting goes by value or by text; Value is 0.
 */
namespace DaldaVia.UI.Common.Settings
{
	public enum SortOrder
	{
		Value,
		Text
	}
}
