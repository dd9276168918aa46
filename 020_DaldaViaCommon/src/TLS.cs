using System.Net;

namespace DaldaVia.Common
{
    public static class TLS
    {
        /// <summary>
        /// Lets outgoing connections use TLS 1.1 and 1.2 beside the protocols the framework enables.
        /// </summary>
        public static void SetupClientProtocols()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
