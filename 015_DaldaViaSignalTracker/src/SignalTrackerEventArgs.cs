/*
 * Arguments of a tracker's start and stop.
 */
using System;

namespace DaldaVia.SignalTracker
{
    public class SignalTrackerEventArgs : EventArgs
    {
    }
}
