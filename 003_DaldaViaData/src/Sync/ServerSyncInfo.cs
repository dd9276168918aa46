/*
 * Holds the server replica id and current server version for a sync session.
 */
using System;

namespace DaldaVia.Data.Sync;

internal sealed class ServerSyncInfo
{
    #region Public interface (+ async version for will-be-async interfaces)

    public ulong ServerVersion { get; set; }

    public Guid ServerReplicaId { get; set; }

    #endregion
}
