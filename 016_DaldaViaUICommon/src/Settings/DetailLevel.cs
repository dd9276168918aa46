/*
 * Three detail levels, Low through High, with default values 0 to 2.
 */
namespace DaldaVia.UI.Common.Settings
{
	public enum DetailLevel
	{
		Low,
		Medium,
		High
	}
}
