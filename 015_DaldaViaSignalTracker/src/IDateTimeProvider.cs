/*
 * Supplies the current time through Now for trackers that take it.
 */
using System;

namespace DaldaVia.SignalTracker
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}
