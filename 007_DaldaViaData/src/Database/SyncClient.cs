/*
 * Plain data holder with settable properties describing one sync client as stored in the tenant
 * database; it has no behavior of its own.
 */
using System;
using DaldaVia.Data.Interfaces.Namespaces.DataType;
using DaldaVia.Data.Synchronization;

namespace DaldaVia.Data.Database
{
  /// <summary>
  /// Records a Sync client tenant in the tenant database.
  /// </summary>
  public class SyncClient
  {
    public Guid ClientReplicaId { get; set; }

    public Guid DeviceId { get; set; }

    public DateTime InitialSync { get; set; }

    public DateTime LastSuccessfulSync { get; set; }

    public bool IsDeprecated { get; set; }

    public string ClientVersion { get; set; }
  }
}
