using System;
using DaldaVia.Common;


namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Used to encapsulated all required information for the client side sync processing
    /// of a single tenant.
    /// </summary>
    internal sealed class ServerSyncInfo
    {
        /// <summary>
        /// Server version, used as the upper bound of the change window read from the server.
        /// </summary>
        public ulong ServerVersion { get; set; }
        public Guid ServerReplicaId { get; set; }
    }
}
