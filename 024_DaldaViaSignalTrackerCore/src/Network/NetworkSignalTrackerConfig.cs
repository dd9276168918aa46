using System.ComponentModel;

namespace DaldaVia.SignalTracker.Core.Network
{
    /// <summary>
    /// Hidden from property grids, so the tracker's settings are not offered for editing there.
    /// </summary>
    [Browsable(false)]
    public class NetworkSignalTrackerConfig : TimedSignalTrackerConfig
    {
        /// <summary>
        /// Internal so that only this assembly creates instances.
        /// </summary>
        internal NetworkSignalTrackerConfig() { }
    }
}
