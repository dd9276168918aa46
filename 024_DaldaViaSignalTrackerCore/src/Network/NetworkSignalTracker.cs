/*
 * Tracks network state and turns changes into signals on the write queue: IP connects and
 * disconnects per adapter, and Wi-Fi access points appearing or disappearing. Each pulse, and each
 * OS address or availability change, rebuilds a snapshot of every non-loopback, non-tunnel adapter
 * and diffs it against networkInfoMap by adapter id. Wi-Fi scanning goes through a WlanClient that
 * Pulse creates lazily; pulses and WLAN notifications both end in UpdateWifiInterface, which diffs
 * scanned BSSIDs against wifiInfoMap. Two lock objects keep the IP map and the Wi-Fi state apart,
 * so callbacks on other threads don't race the timer. OnStart subscribes to the change events;
 * OnStop unsubscribes, reports every known adapter as disconnected and empties both maps.
 */
using NativeWifi;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using DaldaVia.Common;
using DaldaVia.Data;

namespace DaldaVia.SignalTracker.Core.Network
{
    [Export(typeof(ISignalTracker))]
    [SignalTracker("7719AE0B-3B06-420b-B420-7FD3D387B827")]
    public class NetworkSignalTracker : TimedSignalTracker<NetworkSignalTrackerConfig>
    {
        /// <summary>
        /// Snapshot of one adapter's IP-level state; a change in any field between two passes is
        /// what triggers a new connect or disconnect signal.
        /// </summary>
        private class IPInformation : IEquatable<IPInformation>
        {
            /// <summary>
            /// Starts the optional text fields empty, so a lookup that fails in
            /// CreateIPInformationFrom leaves an empty string rather than null, and Equals can call
            /// Equals on each field. InterfaceName is not set here; it comes from the adapter name.
            /// </summary>
            public IPInformation()
            {
                this.HostName = string.Empty;
                this.DHCPServerName = string.Empty;
                this.DNSSuffix = string.Empty;
                this.GatewayName = string.Empty;
                this.NetworkId = Guid.Empty;
                this.NetworkName = string.Empty;
            }

            public bool Connected { get; set; }

            public string InterfaceName { get; set; }

            public string HostName { get; set; }

            public string DHCPServerName { get; set; }

            public string DNSSuffix { get; set; }

            public string GatewayName { get; set; }

            public Guid NetworkId { get; set; }

            public string NetworkName { get; set; }

            /// <summary>
            /// Compares every field, Connected included, so an adapter going down with unchanged
            /// addresses still counts as a change. The string comparisons are ordinal and
            /// case-sensitive.
            /// </summary>
            public bool Equals(IPInformation other)
            {
                if (other == null)
                {
                    return false;
                }

                return
                    this.Connected == other.Connected &&
                    this.InterfaceName.Equals(other.InterfaceName) &&
                    this.HostName.Equals(other.HostName) &&
                    this.DHCPServerName.Equals(other.DHCPServerName) &&
                    this.DNSSuffix.Equals(other.DNSSuffix) &&
                    this.GatewayName.Equals(other.GatewayName) &&
                    this.NetworkId.Equals(other.NetworkId) &&
                    this.NetworkName.Equals(other.NetworkName);
            }

            /// <summary>
            /// Builds one CRLF-terminated line per non-empty field, e.g. a connected adapter named
            /// Ethernet with host pc1 and nothing else gives "Interface Ethernet
            /// connected:\r\nHost: pc1\r\n". NetworkName and NetworkId are not included.
            /// </summary>
            public override string ToString()
            {
                var builder = new StringBuilder();
                var state = "connected";
                if (!this.Connected)
                {
                    state = "disconnected";
                }

                builder.AppendFormat("Interface {0} {1}:\r\n", InterfaceName, state);
                if (!string.IsNullOrEmpty(HostName))
                {
                    builder.AppendFormat("Host: {0}\r\n", HostName);
                }
                if (!string.IsNullOrEmpty(DHCPServerName))
                {
                    builder.AppendFormat("DHCP: {0}\r\n", DHCPServerName);
                }
                if (!string.IsNullOrEmpty(DNSSuffix))
                {
                    builder.AppendFormat("DNS Suffix: {0}\r\n", DNSSuffix);
                }
                if (!string.IsNullOrEmpty(GatewayName))
                {
                    builder.AppendFormat("Gateway: {0}\r\n", GatewayName);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// One access point as seen by a scan, keyed elsewhere by Bssid; InterfaceId is set by the
        /// caller to the interface that was scanned.
        /// </summary>
        private class WifiInformation : IEquatable<WifiInformation>
        {
            public string Essid { get; set; }

            public string Bssid { get; set; }

            public string Type { get; set; }

            public string Security { get; set; }

            public Guid InterfaceId { get; set; }


            public bool Equals(WifiInformation other)
            {
                if (other == null)
                {
                    return false;
                }

                return
                    this.Essid.Equals(other.Essid) &&
                    this.Bssid.Equals(other.Bssid) &&
                    this.Type.Equals(other.Type) &&
                    this.Security.Equals(other.Security) &&
                    this.InterfaceId.Equals(other.InterfaceId);
            }
        }

        /// <summary>
        /// Guards networkInfoMap; taken by the address-change handler and by OnStop.
        /// </summary>
        private object lockObjectIpNetwork = new object();

        /// <summary>
        /// Guards wlanClient and wifiInfoMap. Pulse holds it while calling UpdateWifiInterface,
        /// which enters it again on the same thread, as Monitor locks are reentrant.
        /// </summary>
        private object lockObjectWifiNetwork = new object();

        /// <summary>
        /// Last reported IP state per adapter, keyed by NetworkInterface.Id.
        /// </summary>
        private Dictionary<string, IPInformation> networkInfoMap = new Dictionary<string, IPInformation>();

        /// <summary>
        /// Access points currently reported as available, keyed by BSSID text such as
        /// 00:1A:2B:3C:4D:5E.
        /// </summary>
        private Dictionary<string, WifiInformation> wifiInfoMap = new Dictionary<string, WifiInformation>();

        /// <summary>
        /// Created by the first Pulse that finds a wireless adapter, and set back to null when a
        /// later Pulse finds none.
        /// </summary>
        private WlanClient wlanClient = null;

        /// <summary>
        /// True here; the first Pulse creates the WLAN client and reports the current IP state,
        /// while Wi-Fi scanning begins on the following pulse or notification.
        /// </summary>
        protected override bool PulseOnStartup
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Keeps the base defaults and only sets the pulse interval to one minute.
        /// </summary>
        public override NetworkSignalTrackerConfig CreateDefaultConfiguration(DataContext dataContext)
        {
            NetworkSignalTrackerConfig defaultConfiguration = base.CreateDefaultConfiguration(dataContext);

            defaultConfiguration.Interval = TimeSpan.FromMinutes(1.0);

            return defaultConfiguration;
        }

        /// <summary>
        /// The base start runs first, then the OS change events are hooked.
        /// </summary>
        protected override void OnStart(SignalTrackerEventArgs e)
        {
            base.OnStart(e);
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            // The same handler serves availability changes: its EventArgs parameter accepts
            // NetworkAvailabilityEventArgs through delegate contravariance, and it reads neither
            // argument.
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAddressChanged;
        }

        /// <summary>
        /// The change events are detached first, so no new event starts an IP pass after the map is
        /// emptied below.
        /// </summary>
        protected override void OnStop(SignalTrackerEventArgs e)
        {
            NetworkChange.NetworkAddressChanged -= NetworkChange_NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAddressChanged;
            if (wlanClient != null)
            {
                // Unsubscribes the wireless notifications subscribed when the client was created.
                foreach (WlanClient.WlanInterface h in wlanClient.Interfaces)
                {
                    h.WlanNotification -= NetworkInterface_WlanNotification;
                }
            }
            NetworkInterface.GetAllNetworkInterfaces();
            lock (lockObjectIpNetwork)
            {
                // Every known adapter gets an IpDisconnectSignal, including ones whose last
                // reported state was already disconnected.
                foreach (KeyValuePair<string, IPInformation> keyValuePair in networkInfoMap)
                {
                    List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                    properties.Add(new KeyValuePair<object, object>("InterfaceName", keyValuePair.Value.InterfaceName));
                    properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                    this.SignalWriteQueue.Enqueue(this, this.CreateSignal("IpDisconnectSignal", properties));
                }
                networkInfoMap.Clear();
            }
            lock (lockObjectWifiNetwork)
            {
                // Access points are forgotten here without any WifiUnavailableSignal.
                wifiInfoMap.Clear();
            }
            base.OnStop(e);
        }

        /// <summary>
        /// Three cases under the Wi-Fi lock. With no client but a wireless adapter present, it
        /// creates the client and subscribes, without scanning this time. With a client and a
        /// wireless adapter, it scans one interface. With a client but no wireless adapter, it
        /// reports all known access points as unavailable and drops the client. With neither,
        /// nothing happens.
        /// </summary>
        protected override void Pulse()
        {
            lock (lockObjectWifiNetwork)
            {
                if (wlanClient == null)
                {
                    if (IsWirelessAvailable())
                    {
                        wlanClient = new WlanClient();
                        foreach (WlanClient.WlanInterface h in wlanClient.Interfaces)
                        {
                            h.WlanNotification += NetworkInterface_WlanNotification;
                        }
                    }
                }
                else if (IsWirelessAvailable())
                    {
                        if (wlanClient.Interfaces.Count() > 0)
                        {
                            // Only the interface with the lowest GUID is rescanned per pulse;
                            // sorting keeps that choice stable between pulses, and the other
                            // interfaces update only through their notifications.
                            var firstInterface = wlanClient.Interfaces.OrderBy(i =>i.InterfaceGuid).First();
                            UpdateWifiInterface(firstInterface.InterfaceGuid);
                        }
                    }
                    else
                    {
                        // The map is read under the Wi-Fi lock, and it is cleared only after the
                        // loop, because changing a dictionary while enumerating it throws.
                        foreach (KeyValuePair<string, WifiInformation> keyValuePair in this.wifiInfoMap)
                        {
                            List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                            properties.Add(new KeyValuePair<object, object>("Bssid", keyValuePair.Key));
                            properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                            this.SignalWriteQueue.Enqueue(this, this.CreateSignal("WifiUnavailableSignal", properties));
                        }
                        wifiInfoMap.Clear();
                        wlanClient = null;
                }
            }
            // The IP pass runs on every pulse, outside the Wi-Fi lock, under its own lock.
            NetworkChange_NetworkAddressChanged(null, null);
        }

        /// <summary>
        /// Each lookup block swallows its exception, so a failure leaves only that field at its
        /// constructor default and the other fields still filled. Because the join enumerates the
        /// lazy query inside the try, one failing reverse lookup empties the whole field.
        /// </summary>
        private static IPInformation CreateIPInformationFrom(NetworkInterface n)
        {
            IPInformation iPInformation = new IPInformation();
            iPInformation.Connected = (n.OperationalStatus == OperationalStatus.Up);
            iPInformation.InterfaceName = n.Name;
            
            try
            {
                // Reverse-resolves each unicast address; duplicate names collapse, e.g. an IPv4
                // and an IPv6 address of the same host give one name.
                IEnumerable<string> hostNames = from a in n.GetIPProperties().UnicastAddresses
                                                 select Dns.GetHostEntry(a.Address).HostName;
                iPInformation.HostName = string.Join(",", hostNames.Distinct<string>().ToArray<string>());
            }
            catch (Exception)
            {
            }

            try
            {

                IEnumerable<string> dhcpServerNames = from a in n.GetIPProperties().DhcpServerAddresses
                                                  select Dns.GetHostEntry(a).HostName;
                iPInformation.DHCPServerName = string.Join(",", dhcpServerNames.Distinct<string>().ToArray<string>());
            }
            catch (Exception)
            {
            }

            try
            {
                iPInformation.DNSSuffix = n.GetIPProperties().DnsSuffix;
            }
            catch (Exception)
            {
            }

            try
            {
                IEnumerable<string> gatewayNames = from a in n.GetIPProperties().GatewayAddresses
                                                  where !IPAddress.Any.Equals(a.Address)
                                                  select Dns.GetHostEntry(a.Address).HostName;
                iPInformation.GatewayName = string.Join(",", gatewayNames.Distinct<string>().ToArray<string>());
            }
            catch (Exception)
            {
            }

            try
            {
                // Takes the network name and id from the Windows network list. If the adapter id
                // isn't a GUID, Guid.Parse throws, and NetworkName and NetworkId keep their
                // defaults; the same happens when no connection matches the adapter.
                Microsoft.WindowsAPICodePack.Net.NetworkConnectionCollection networkConnections = Microsoft.WindowsAPICodePack.Net.NetworkListManager.GetNetworkConnections();
                if (networkConnections.Count() > 0)
                {
                    Guid adapterId = Guid.Parse(n.Id);
                    Microsoft.WindowsAPICodePack.Net.NetworkConnection networkConnection = networkConnections.FirstOrDefault((Microsoft.WindowsAPICodePack.Net.NetworkConnection c) => c.AdapterId.Equals(adapterId));
                    if (networkConnection != null)
                    {
                        iPInformation.NetworkName = networkConnection.Network.Name;
                        iPInformation.NetworkId = networkConnection.Network.NetworkId;
                    }
                }
            }
            catch (Exception)
            {
            }
            return iPInformation;
        }

        /// <summary>
        /// A missing wireless adapter and a failure to list adapters both give false, which Pulse
        /// treats as Wi-Fi being gone.
        /// </summary>
        private static bool IsWirelessAvailable()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
            }
            catch(NetworkInformationException)
            {
                return false;
            }
        }

        /// <summary>
        /// Called from Pulse and from WLAN notifications. TryEnter means a notification that
        /// arrives while another thread holds the Wi-Fi lock is dropped rather than queued; the
        /// next pulse or notification catches up. On the Pulse thread the lock is already held, so
        /// TryEnter succeeds there.
        /// </summary>
        private void UpdateWifiInterface(Guid interfaceGuid)
        {
            if (!Monitor.TryEnter(lockObjectWifiNetwork))
            {
                return;
            }
            try
            {
                WlanClient.WlanInterface wlanInterface = null;
                if (wlanClient != null && wlanClient.Interfaces != null)
                {
                    wlanInterface = wlanClient.Interfaces.FirstOrDefault((WlanClient.WlanInterface i) => i.InterfaceGuid == interfaceGuid);
                }
                if (wlanInterface != null)
                {
                    NativeWifi.Wlan.WlanAvailableNetwork[] networkList;
                    try
                    {
                        // A failed scan is treated like an empty one, so every known access point
                        // is then reported unavailable.
                        networkList = wlanInterface.GetAvailableNetworkList(0);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        networkList = new NativeWifi.Wlan.WlanAvailableNetwork[0];
                    }
                    Dictionary<string, WifiInformation> scannedAccessPoints = new Dictionary<string, WifiInformation>();
                    foreach (NativeWifi.Wlan.WlanAvailableNetwork availableNetwork in networkList)
                    {
                        foreach (WifiInformation accessPoint in CreateWifiInformationFrom(availableNetwork))
                        {
                            accessPoint.InterfaceId = wlanInterface.InterfaceGuid;
                            // Keyed by BSSID; if two networks list the same BSSID, the later one
                            // wins.
                            scannedAccessPoints[accessPoint.Bssid] = accessPoint;
                        }
                    }
                    // The diff compares keys only, so an access point present before and now emits
                    // nothing, even if its ESSID, type or security changed. Example: known {A,B}
                    // and scanned {B,C} give Unavailable for A and Available for C.
                    foreach (string missingBssid in this.wifiInfoMap.Keys.Except(scannedAccessPoints.Keys))
                    {
                        List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                        properties.Add(new KeyValuePair<object, object>("Bssid", missingBssid));
                        properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                        SignalWriteQueue.Enqueue(this, CreateSignal("WifiUnavailableSignal", properties));
                    }
                    foreach (string newBssid in scannedAccessPoints.Keys.Except(wifiInfoMap.Keys))
                    {
                        WifiInformation wifiInformation = scannedAccessPoints[newBssid];
                         
                        List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                        properties.Add(new KeyValuePair<object, object>("Essid", wifiInformation.Essid));
                        properties.Add(new KeyValuePair<object, object>("Bssid", wifiInformation.Bssid));
                        properties.Add(new KeyValuePair<object, object>("Type", wifiInformation.Type));
                        properties.Add(new KeyValuePair<object, object>("Security", wifiInformation.Security));
                        properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                        SignalWriteQueue.Enqueue(this, CreateSignal("WifiAvailableSignal", properties));
                    }
                    // The scanned set replaces the map as a whole, each entry tagged with this
                    // interface's GUID.
                    wifiInfoMap = scannedAccessPoints;
                }
                else
                {
                    // The interface is gone from the client, so its own access points are reported
                    // unavailable before the map is emptied.
                    foreach (var pair in wifiInfoMap.Where(i=>i.Value.InterfaceId.Equals(interfaceGuid)))
                    {
                        var properties = new List<KeyValuePair<object, object>>();
                        properties.Add(new KeyValuePair<object, object>("Bssid", pair.Key));
                        properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                        SignalWriteQueue.Enqueue(this, CreateSignal("WifiUnavailableSignal", properties));
                    }
                    wifiInfoMap.Clear();
                }
            }
            catch (Exception e)
            {
                // Other failures are logged; the finally then releases the lock taken by TryEnter,
                // which pairs with exactly one Exit.
                DaldaVia.Common.Logger.Write(LogLevel.Error, e);
            }
            finally
            {
                Monitor.Exit(lockObjectWifiNetwork);
            }
        }

        /// <summary>
        /// Every WLAN notification triggers a full diff for the interface that raised it; the
        /// notification code is not inspected.
        /// </summary>
        private void NetworkInterface_WlanNotification(NativeWifi.Wlan.WlanNotificationData notifyData)
        {
            UpdateWifiInterface(notifyData.interfaceGuid);
        }

        /// <summary>
        /// Runs from the OS change events and from every Pulse, possibly on different threads,
        /// hence the lock. Loopback and tunnel adapters are skipped; adapters that are down stay in
        /// the set and report Connected false.
        /// </summary>
        private void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            lock (lockObjectIpNetwork)
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                var connectedNetworkInterfaces = interfaces
                .Where(a => a.NetworkInterfaceType != NetworkInterfaceType.Loopback && a.NetworkInterfaceType != NetworkInterfaceType.Tunnel);
                foreach (var n in connectedNetworkInterfaces)
                { 
                    bool isNew = false;
                    IPInformation iPInformation = CreateIPInformationFrom(n);
                    // A first sighting is stored before the comparison, so Equals then compares
                    // the object with itself and returns true; isNew forces a signal anyway.
                    if (!networkInfoMap.ContainsKey(n.Id))
                    {
                            networkInfoMap[n.Id] = iPInformation;
                            isNew = true;
                    }
                    IPInformation knownIpInformation = networkInfoMap[n.Id];
                    // Trace: Ethernet first seen up gives IpConnectSignal; the next pass with
                    // equal fields gives nothing; a new gateway gives another IpConnectSignal;
                    // going down gives IpDisconnectSignal, and the entry stays with Connected
                    // false.
                    if (!iPInformation.Equals(knownIpInformation) || isNew)
                    {
                        if (iPInformation.Connected)
                        {
                            List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>(new KeyValuePair<object, object>[] {
                                new KeyValuePair<object, object>("InterfaceName", iPInformation.InterfaceName),
                                new KeyValuePair<object, object>("HostName", iPInformation.HostName),
                            new KeyValuePair<object, object>("EventTime", this.DateTimeProvider.Now),
                            new KeyValuePair<object, object>("DHCPServerName", iPInformation.DHCPServerName),
                            new KeyValuePair<object, object>("DNSSuffix", iPInformation.DNSSuffix),
                            new KeyValuePair<object, object>("GatewayName", iPInformation.GatewayName),
                            new KeyValuePair<object, object>("NetworkId", iPInformation.NetworkId),
                            new KeyValuePair<object, object>("NetworkName", iPInformation.NetworkName)});
                            this.SignalWriteQueue.Enqueue(this, this.CreateSignal("IpConnectSignal", properties));
                        }
                        else
                        {
                            List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                            properties.Add(new KeyValuePair<object, object>("InterfaceName", iPInformation.InterfaceName));
                            properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                            this.SignalWriteQueue.Enqueue(this, this.CreateSignal("IpDisconnectSignal", properties));
                        }
                        // The stored snapshot is replaced only when something changed or the
                        // adapter is new.
                        networkInfoMap[n.Id] = iPInformation;
                    }
                }
                // Adapters no longer listed at all get a disconnect signal and are removed.
                // ToArray collects the keys first, since removing from the dictionary while the
                // lazy Except still enumerates its keys would throw. An adapter already reported
                // down is reported disconnected again when it vanishes.
                string[] vanishedInterfaceIds = networkInfoMap.Keys.Except(connectedNetworkInterfaces.Select(a => a.Id)).ToArray();
                for (int j = 0; j < vanishedInterfaceIds.Length; j++)
                {
                    string key = vanishedInterfaceIds[j];
                    List<KeyValuePair<object, object>> properties = new List<KeyValuePair<object, object>>();
                    properties.Add(new KeyValuePair<object, object>("InterfaceName", networkInfoMap[key].InterfaceName));
                    properties.Add(new KeyValuePair<object, object>("EventTime", DateTimeProvider.Now));
                    this.SignalWriteQueue.Enqueue(this, this.CreateSignal("IpDisconnectSignal", properties));
                    networkInfoMap.Remove(key);
                }
            }
        }

        /// <summary>
        /// Expands one available network into one entry per distinct BSSID. It asks every interface
        /// of the client for the BSS list matching that SSID, type and security flag, so an access
        /// point seen by two adapters appears once. A network with no BSS entries yields an empty
        /// list and adds nothing to the scan.
        /// </summary>
        private List<WifiInformation> CreateWifiInformationFrom(NativeWifi.Wlan.WlanAvailableNetwork network)
        {
            List<WifiInformation> result = new List<WifiInformation>();
            HashSet<string> bssids = new HashSet<string>();
            foreach (WlanClient.WlanInterface wlanInterface in wlanClient.Interfaces)
            {
                NativeWifi.Wlan.WlanBssEntry[] networkBssList = wlanInterface.GetNetworkBssList(network.dot11Ssid, network.dot11BssType, network.securityEnabled);
                for (int j = 0; j < networkBssList.Length; j++)
                {
                    byte[] dot11Bssid = networkBssList[j].dot11Bssid;
                    // Formats the six BSSID bytes as upper-case hex pairs, e.g. bytes 00 1A 2B 3C
                    // 4D 5E become 00:1A:2B:3C:4D:5E; the invariant culture keeps the key format
                    // the same on every machine.
                    bssids.Add(string.Format(CultureInfo.InvariantCulture, "{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", new object[]
                    {
                        dot11Bssid[0],
                        dot11Bssid[1],
                        dot11Bssid[2],
                        dot11Bssid[3],
                        dot11Bssid[4],
                        dot11Bssid[5]
                    }));
                }
            }
            foreach (string bssid in bssids)
            {
                WifiInformation wifiInformation = new WifiInformation();
                // Security holds the name of the network's default cipher when security is
                // enabled, and is empty for open networks.
                if (network.securityEnabled)
                {
                    wifiInformation.Security = network.dot11DefaultCipherAlgorithm.ToString();
                }
                else
                {
                    wifiInformation.Security = string.Empty;
                }
                wifiInformation.Type = network.dot11BssType.ToString();
                // Decodes only the first SSIDLength bytes of the fixed SSID buffer as ASCII; bytes
                // above 0x7F become question marks.
                wifiInformation.Essid = Encoding.ASCII.GetString(network.dot11Ssid.SSID, 0, (int)network.dot11Ssid.SSIDLength);
                wifiInformation.Bssid = bssid;
                result.Add(wifiInformation);
            }
            return result;
        }
    }
}
