using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;

namespace DaldaVia.SignalTracker.Core.Network
{
    /// <summary>
    /// Hidden from property grids, so the tracker's settings are not offered for editing there.
    /// Exported so the manager's service knows the settings type.
    /// </summary>
    [Browsable(false)]
    [DataContract]
    [Export(typeof(SignalTrackerBaseConfig))]
    public class NetworkSignalTrackerConfig : TimedSignalTrackerConfig
    {
        /// <summary>
        /// Public, as the tracker base creates its default settings with new().
        /// </summary>
        public NetworkSignalTrackerConfig() { }
    }
}
