/*
 * Unit choice for an interval: seconds or minutes.
 */
namespace DaldaVia.SignalTracker
{
	public enum TimeInterval
	{
        Seconds,
        Minutes
    }
}
