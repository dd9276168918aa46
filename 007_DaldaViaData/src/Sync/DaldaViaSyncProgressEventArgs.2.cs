using System;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Describes the progress of a synchronization.
    /// </summary>
    public sealed class DaldaViaSyncProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Step of the synchronization the progress refers to.
        /// </summary>
        public SyncStep SyncStep { get; set; }

        public string EntityName { get; set; }

        public Guid EntityUuid { get; set; }
    }
}
