/*
 * Event data for sync progress: the step, plus the name and id of the entity being handled.
 */
using System;

namespace DaldaVia.Data.Sync
{
    public sealed class DaldaViaSyncProgressEventArgs : EventArgs
    {
        public SyncStep SyncStep { get; set; }
        public string EntityName { get; set; }
        public Guid EntityUuid { get; set; }
    }
}
