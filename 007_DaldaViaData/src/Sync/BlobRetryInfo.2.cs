/*
 * Records blobs reported missing in a set guarded by a lock on that set, so concurrent transfers
 * report each missing blob once and can tell when one later arrives.
 */
using System.Collections.Generic;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// this is a threadsafe class used in the "DidNotFind" retry strategy
    /// </summary>
    class BlobRetryInfo
    {
        private readonly HashSet<BlobIdentification> notFoundInfo = new HashSet<BlobIdentification>();
        internal bool NotFound(BlobIdentification blobInfo)
        {
            lock (this.notFoundInfo)
            {
                // Add returns false for a blob already recorded, so only the first miss reports
                // true.
                return this.notFoundInfo.Add(blobInfo);
            }
        }

        internal bool Complete(BlobIdentification blobInfo)
        {
            lock (this.notFoundInfo)
            {
                return this.notFoundInfo.Remove(blobInfo);
            }
        }
    }
}
