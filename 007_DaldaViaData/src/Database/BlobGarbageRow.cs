using System;

namespace DaldaVia.Data.Database
{
    /// <summary>
    /// The blob garbage row class
    /// This class does not implement the usual interfaces for
    /// DataModel entity objects because of the required performance. 
    /// </summary>
    public sealed class BlobGarbageRow
    {
        /// <summary>
        /// Gets or sets the entity uuid reference.
        /// </summary>
        public Guid ElementUuid { get; set; }

        /// <summary>
        /// Gets or sets the property uuid
        /// </summary>
        public Guid PropertyUuid { get; set; }

        /// <summary>
        /// Gets or sets the blob uuid
        /// </summary>
        public Guid BlobUuid { get; set; }
    }
}
