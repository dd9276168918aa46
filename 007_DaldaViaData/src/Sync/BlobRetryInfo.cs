/*
 * Records, under a lock, the blobs reported as missing. NotFound returns true only the first time
 * a blob is added, and Complete returns true only if that blob was recorded. Equality follows
 * BlobIdentification's own definition.
 */
using System.Collections.Generic;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync
{
    class BlobRetryInfo
    {
        private readonly HashSet<BlobIdentification> notFoundInfo = new HashSet<BlobIdentification>();

        internal bool NotFound(BlobIdentification blobInfo)
        {
            lock (notFoundInfo)
            {
                return notFoundInfo.Add(blobInfo);
            }
        }

        internal bool Complete(BlobIdentification blobInfo)
        {
            lock (notFoundInfo)
            {
                return notFoundInfo.Remove(blobInfo);
            }
        }
    }
}
