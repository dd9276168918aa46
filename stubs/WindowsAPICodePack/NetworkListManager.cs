// Plain stand-in of the Code Pack's network list: without the Windows Network List Manager no named network connection is known.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsAPICodePack.Net
{
    public class Network
    {
        public string Name { get; set; }

        public Guid NetworkId { get; set; }
    }

    public class NetworkConnection
    {
        public Guid AdapterId { get; set; }

        public Network Network { get; set; }
    }

    public class NetworkConnectionCollection : List<NetworkConnection>
    {
    }

    public static class NetworkListManager
    {
        public static NetworkConnectionCollection GetNetworkConnections()
        {
            return new NetworkConnectionCollection();
        }
    }
}
