// Stand-in for the Sync Framework knowledge: a vector of the highest tick known per replica, keyed by replica key.
using System.Collections.Generic;

namespace Microsoft.Synchronization
{
    /// <summary>
    /// What a replica knows: every change of replica r up to ticks[key of r]. The replica key map
    /// gives key 0 to the replica that owns the knowledge.
    /// </summary>
    public class SyncKnowledge
    {
        private readonly List<SyncId> replicas = new List<SyncId>();
        private readonly List<ulong> ticks = new List<ulong>();

        protected SyncKnowledge()
        {
        }

        public SyncKnowledge(SyncIdFormatGroup idFormats, SyncId replicaId, ulong tickCount)
        {
            replicas.Add(replicaId);
            ticks.Add(tickCount);
        }

        /// <summary>
        /// The replica that owns this knowledge (null for forgotten knowledge).
        /// </summary>
        public SyncId ReplicaId
        {
            get { return replicas.Count > 0 ? replicas[0] : null; }
        }

        /// <summary>
        /// True when the change made by the replica at the tick count is known.
        /// </summary>
        public bool Contains(SyncId replicaId, ulong tickCount)
        {
            int key = replicas.IndexOf(replicaId);
            return tickCount <= (key < 0 ? 0 : ticks[key]);
        }

        /// <summary>
        /// Adds what the other knowledge knows to this one.
        /// </summary>
        public void Combine(SyncKnowledge knowledge)
        {
            for (int i = 0; i < knowledge.replicas.Count; i++)
            {
                int key = GetKey(knowledge.replicas[i]);
                if (knowledge.ticks[i] > ticks[key])
                    ticks[key] = knowledge.ticks[i];
            }
        }

        /// <summary>
        /// Enters the replicas of a remote knowledge in this replica key map and returns the remote
        /// knowledge expressed in this key map.
        /// </summary>
        public SyncKnowledge MapRemoteKnowledgeToLocal(SyncKnowledge remoteKnowledge)
        {
            foreach (SyncId replica in remoteKnowledge.replicas)
                GetKey(replica);

            SyncKnowledge mapped = new SyncKnowledge();
            mapped.replicas.AddRange(replicas);
            mapped.ticks.AddRange(new ulong[replicas.Count]);
            mapped.Combine(remoteKnowledge);
            return mapped;
        }

        internal SyncKnowledge Clone()
        {
            SyncKnowledge clone = new SyncKnowledge();
            clone.Combine(this);
            return clone;
        }

        /// <summary>
        /// The replica that has the key in this replica key map.
        /// </summary>
        internal SyncId GetReplicaId(uint replicaKey)
        {
            return replicas[(int)replicaKey];
        }

        private int GetKey(SyncId replicaId)
        {
            int key = replicas.IndexOf(replicaId);
            if (key < 0)
            {
                replicas.Add(replicaId);
                ticks.Add(0);
                key = replicas.Count - 1;
            }
            return key;
        }
    }

    /// <summary>
    /// The versions a replica has forgotten (cleaned-up tombstones); starts empty.
    /// </summary>
    public class ForgottenKnowledge : SyncKnowledge
    {
        public ForgottenKnowledge()
        {
        }
    }
}
