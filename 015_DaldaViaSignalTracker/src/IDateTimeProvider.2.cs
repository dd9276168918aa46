/*
 * Supplies the current time through one property, so implementers can replace the system clock.
 */
using System;

namespace DaldaVia.SignalTracker
{
	public interface IDateTimeProvider
	{
		DateTime Now { get; }
	}
}
