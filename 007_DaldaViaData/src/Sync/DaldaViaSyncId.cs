using System;
using Microsoft.Synchronization;


namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// Sync ids are 32 bytes: entity uuid in bytes 0-15, object uuid in bytes 16-31.
    /// </summary>
    static class DaldaViaSyncId
    {
        public static SyncId Create(Guid entityUuid, Guid objectUuid)
        {
            // For each entity type, the objectUuids are distinct.
            // But entity types are shared between tenants.
            // That's why we build an id consisting of entity type + object id,
            //    which allows a fast detection of the value for the global knowledge entries
            //
            // NOTE: Because of this we cannot mix the sync queue of 
            //       tenants in the same database.

            byte[] rawId = new byte[32];

            entityUuid.ToByteArray().CopyTo(rawId, 0);
            objectUuid.ToByteArray().CopyTo(rawId, 16);

            // false marks the id as fixed length, which matches a 32-byte id format in the format
            // group.
            return new SyncId(rawId, false);
        }


        public static Guid GetEntityUuid(this SyncId id)
        {
            // assume an uuid is 16 bytes (128 bits) long
            byte[] idBytes = new byte[16];
            // Reads back the first half written by Create, using the same Guid byte order.
            Buffer.BlockCopy(id.RawId, 0, idBytes, 0, 16);
            return new Guid(idBytes);
        }


        public static Guid GetObjectUuid(this SyncId id)
        {
            // assume an uuid is 16 bytes (128 bits) long
            byte[] idBytes = new byte[16];
            Buffer.BlockCopy(id.RawId, 16, idBytes, 0, 16);
            return new Guid(idBytes);
        }
    }
}
