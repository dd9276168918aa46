/*
 * Packs an entity uuid and an object uuid into one 32-byte sync id and reads them back: bytes 0-15
 * hold the entity uuid and bytes 16-31 the object uuid, each in Guid.ToByteArray order so new
 * Guid(bytes) restores it.
 */
using System;

using Microsoft.Synchronization;

namespace DaldaVia.Data.Sync
{
	/// <summary>
	/// Provides an extension methods to read values out of a sync id.
	/// Sync ids include the entity uuid and the object uuid.
	/// </summary>
	internal static class DaldaViaSyncId
	{
		public static SyncId Create(Guid entityUuid, Guid objectUuid)
		{
			var rawId = new Byte[entityUuid.ToByteArray().Length + objectUuid.ToByteArray().Length];
			entityUuid.ToByteArray().CopyTo(rawId, 0);
			objectUuid.ToByteArray().CopyTo(rawId, 16);

			var syncId = new SyncId(rawId, false);
			return syncId;
		}
		public static Guid GetEntityUuid(this SyncId id)
		{
			byte[] bid = new Byte[16];
			Buffer.BlockCopy(id.RawId, 0, bid, 0, 16);
			return new Guid(bid);
		}

		public static Guid GetObjectUuid(this SyncId id)
		{
			byte[] bid = new Byte[16];
			Buffer.BlockCopy(id.RawId, 16, bid, 0, 16);
			return new Guid(bid);
		}
	}
}
