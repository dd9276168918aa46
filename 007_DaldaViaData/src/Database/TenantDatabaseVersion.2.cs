using System;
using System.Security.Cryptography;

namespace DaldaVia.Data.Database
{
    using System;

    // Clientseitige Datenenitiät, die die lokale DB Version hält.

    internal class TenantDatabaseVersion
    {
        /// <summary>
        /// Null means no local version has been recorded yet.
        /// </summary>
        public ulong? CurrentVersion { get; set; }
        public Guid ReplicaId { get; set; }
        /// <summary>
        /// Null until the replica has been linked to a server replica.
        /// </summary>
        public Guid? ServerReplicaId { get; set; }
        public int? MaxPeriodWithoutSync { get; set; }
    }
}
