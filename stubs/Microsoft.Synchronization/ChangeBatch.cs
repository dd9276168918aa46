// Stand-in for the Sync Framework change batches: item changes a source sends with the knowledge they were made with.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Synchronization
{
    public enum ChangeKind
    {
        Update,
        Deleted,
        UnknownItem,
        UpdateOrInsert
    }

    /// <summary>
    /// A change of one item, made by a replica; the versions count in that replica's key map.
    /// </summary>
    public sealed class ItemChange
    {
        public ItemChange(SyncIdFormatGroup idFormats, SyncId replicaId, SyncId itemId, ChangeKind changeKind, SyncVersion creationVersion, SyncVersion changeVersion)
        {
            ReplicaId = replicaId;
            ItemId = itemId;
            ChangeKind = changeKind;
            CreationVersion = creationVersion;
            ChangeVersion = changeVersion;
        }

        public SyncId ReplicaId { get; private set; }

        public SyncId ItemId { get; private set; }

        public ChangeKind ChangeKind { get; private set; }

        public SyncVersion CreationVersion { get; private set; }

        public SyncVersion ChangeVersion { get; private set; }

        public uint WorkEstimate { get; set; }

        /// <summary>
        /// The replica that made the change: key 0 is the replica of the change, other keys are
        /// looked up in the key map of the given knowledge.
        /// </summary>
        internal SyncId GetChangeReplica(SyncKnowledge keyMap)
        {
            return ChangeVersion.ReplicaKey == 0 ? ReplicaId : keyMap.GetReplicaId(ChangeVersion.ReplicaKey);
        }
    }

    /// <summary>
    /// The changes of one batch. They form one unordered group, made with the source knowledge
    /// given when the group ends; a complete group teaches the destination all of that knowledge.
    /// </summary>
    public sealed class ChangeBatch : IEnumerable<ItemChange>
    {
        private readonly List<ItemChange> changes = new List<ItemChange>();

        public ChangeBatch(SyncIdFormatGroup idFormats, SyncKnowledge sourceKnowledge, ForgottenKnowledge sourceForgottenKnowledge)
        {
            SourceKnowledge = sourceKnowledge.Clone();
        }

        public bool IsEmpty
        {
            get { return changes.Count == 0; }
        }

        public bool IsLastBatch { get; private set; }

        public uint BatchWorkEstimate { get; set; }

        public uint RemainingSessionWorkEstimate { get; set; }

        internal SyncKnowledge SourceKnowledge { get; private set; }

        internal bool IsGroupComplete { get; private set; }

        public void BeginUnorderedGroup()
        {
            IsGroupComplete = false;
        }

        public void AddChange(ItemChange change)
        {
            changes.Add(change);
        }

        /// <param name="madeWithKnowledge">The source knowledge the changes of the group were made with.</param>
        /// <param name="isCompleteGroup">True when the group holds every change of that knowledge the destination lacks.</param>
        public void EndUnorderedGroup(SyncKnowledge madeWithKnowledge, bool isCompleteGroup)
        {
            SourceKnowledge = madeWithKnowledge.Clone();
            IsGroupComplete = isCompleteGroup;
        }

        /// <summary>
        /// Marks this batch as the last of the session.
        /// </summary>
        public void SetLastBatch()
        {
            IsLastBatch = true;
        }

        public IEnumerator<ItemChange> GetEnumerator()
        {
            return changes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
