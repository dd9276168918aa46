/*
 * Immutable record pairing an object's GUID with the version numbers at which it was created and
 * last updated, all set once through the constructor.
 */
using System;

namespace DaldaVia.Data.Database
{
    
    internal class EntityObjectVersionInfo
    {
        public EntityObjectVersionInfo(Guid objectUuid, ulong creationVersion, ulong lastUpdateVersion)
        {
            ObjectUuid = objectUuid;
            CreationVersion = creationVersion;
            LastUpdateVersion = lastUpdateVersion;
        }

        internal Guid ObjectUuid { get; private set; }
        internal ulong CreationVersion { get; private set; }
        internal ulong LastUpdateVersion { get; private set; }
    }
}
