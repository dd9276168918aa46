namespace DaldaVia.Data.Database
{
    using System;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// A synchronization client.
    /// </summary>
    public class SyncClient
    {
        /// <summary>
        /// Gets or sets the ClientReplicaId.
        /// </summary>
        public Guid ClientReplicaId
        {
            // Identifies the client replica; BlobStorage also derives its container name from a
            // replica id.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DeviceId.
        /// </summary>
        public Guid DeviceId
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the InitialSync.
        /// </summary>
        public DateTime InitialSync
        {
            // Time of the client's first synchronization.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the LastSuccessfulSync.
        /// </summary>
        public DateTime LastSuccessfulSync
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsDeprecated.
        /// </summary>
        public bool IsDeprecated
        {
            // Set for clients that are flagged as deprecated.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ClientVersion.
        /// </summary>
        public string ClientVersion
        {
            // Free-form version string reported by the client.
            get;
            set;
        }
    }
}
