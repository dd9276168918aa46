// Stand-in for the Sync Framework ids and versions: replica/item ids, their formats, and (replica key, tick) versions.
using System;
using System.Linq;

namespace Microsoft.Synchronization
{
    /// <summary>
    /// An id of a replica or an item; two ids are equal when their bytes are.
    /// </summary>
    public sealed class SyncId : IEquatable<SyncId>
    {
        private readonly byte[] rawId;

        public SyncId(Guid id)
            : this(id.ToByteArray(), false)
        {
        }

        public SyncId(byte[] rawId, bool isVariableLength)
        {
            this.rawId = (byte[])rawId.Clone();
        }

        public byte[] RawId
        {
            get { return (byte[])rawId.Clone(); }
        }

        public Guid GetGuidId()
        {
            return new Guid(rawId);
        }

        public bool Equals(SyncId other)
        {
            return other != null && rawId.SequenceEqual(other.rawId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SyncId);
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (byte b in rawId)
                hash = hash * 31 + b;
            return hash;
        }
    }

    /// <summary>
    /// The format of one kind of id.
    /// </summary>
    public sealed class SyncIdFormat
    {
        public bool IsVariableLength { get; set; }

        public int Length { get; set; }
    }

    /// <summary>
    /// The id formats a provider uses for replicas and items.
    /// </summary>
    public sealed class SyncIdFormatGroup
    {
        public SyncIdFormatGroup()
        {
            ReplicaIdFormat = new SyncIdFormat();
            ItemIdFormat = new SyncIdFormat();
        }

        public SyncIdFormat ReplicaIdFormat { get; private set; }

        public SyncIdFormat ItemIdFormat { get; private set; }
    }

    /// <summary>
    /// A version: the tick count of the replica that has the given key in the replica key map
    /// (key 0 is the replica that owns the change or the knowledge).
    /// </summary>
    public sealed class SyncVersion
    {
        public static readonly SyncVersion UnknownVersion = new SyncVersion(0, 0);

        public SyncVersion(uint replicaKey, ulong tickCount)
        {
            ReplicaKey = replicaKey;
            TickCount = tickCount;
        }

        public uint ReplicaKey { get; private set; }

        public ulong TickCount { get; private set; }
    }
}
