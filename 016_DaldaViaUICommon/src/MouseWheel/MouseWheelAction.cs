/*
 * Tells any wheel movement apart from upward or downward movement only.
 */
namespace DaldaVia.UI.Common.MouseWheel
{
	public enum MouseWheelAction
	{
		AllMovement,
		WheelUp,
		WheelDown,
	}
}
