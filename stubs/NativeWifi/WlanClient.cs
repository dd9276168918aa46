// Plain stand-in of NativeWifi's WlanClient: without the Windows WLAN API no wireless interface is seen.
using System;

namespace NativeWifi
{
    public static class Wlan
    {
        public enum Dot11BssType
        {
            Infrastructure = 1,
            Independent = 2,
            Any = 3,
        }

        public enum Dot11CipherAlgorithm
        {
            None = 0,
            WEP40 = 1,
            TKIP = 2,
            CCMP = 4,
            WEP104 = 5,
        }

        [Flags]
        public enum WlanGetAvailableNetworkFlags
        {
            IncludeAllAdhocProfiles = 1,
            IncludeAllManualHiddenProfiles = 2,
        }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAvailableNetwork
        {
            public Dot11Ssid dot11Ssid;
            public Dot11BssType dot11BssType;
            public bool securityEnabled;
            public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
        }

        public struct WlanBssEntry
        {
            public byte[] dot11Bssid;
        }

        public struct WlanNotificationData
        {
            public Guid interfaceGuid;
        }
    }

    public class WlanClient
    {
        /// <summary>
        /// Always empty here; the real client lists the machine's wireless interfaces through the
        /// Windows WLAN API.
        /// </summary>
        public WlanInterface[] Interfaces { get; } = new WlanInterface[0];

        public class WlanInterface
        {
            public delegate void WlanNotificationEventHandler(Wlan.WlanNotificationData notifyData);

            /// <summary>
            /// Never raised in this stub.
            /// </summary>
            public event WlanNotificationEventHandler WlanNotification;

            public Guid InterfaceGuid { get; }

            /// <summary>
            /// Ignores the flags and returns no networks.
            /// </summary>
            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags flags)
            {
                return new Wlan.WlanAvailableNetwork[0];
            }

            public Wlan.WlanBssEntry[] GetNetworkBssList(Wlan.Dot11Ssid ssid, Wlan.Dot11BssType bssType, bool securityEnabled)
            {
                return new Wlan.WlanBssEntry[0];
            }
        }
    }
}
