/*
 * Per-entity sync queries; ServerSyncProvider picks QueryForLocalVersion by an exact EntityName
 * match.
 */
using DaldaVia.Common;


namespace DaldaVia.Data.Sync
{
    public sealed class SyncTable
    {
        public string EntityName { get; set; }
        public bool IsSystemEntity { get; set; }
        public string QueryForChanges { get; set; }
        public string QueryForLocalVersion { get; set; }
    }
}
