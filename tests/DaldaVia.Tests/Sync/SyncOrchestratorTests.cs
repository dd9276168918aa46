/*
 * Tests the Microsoft Sync Framework SyncOrchestrator against MemoryReplica, an in-memory
 * KnowledgeSyncProvider that can serve as either source or destination. A replica stamps each
 * local write with its own id and a rising tick and merges that into its knowledge. As a source it
 * offers every item it holds in batches. As a destination it hands each batch to
 * NotifyingChangeApplier, which calls back TryGetDestinationVersion, LoadChangeData on the source,
 * SaveItemChange and StoreKnowledgeForScope. The tests cover batching and progress, direction
 * order, conflict policy, save actions, and how a failure in the destination ends both sessions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Synchronization;
using Xunit;

namespace DaldaVia.Tests.Sync
{
    public class SyncOrchestratorTests
    {
        /// <summary>
        /// A replica of string values in memory. As source it offers every item it holds (the
        /// applier must skip what the destination knows), BatchSize items per batch.
        /// </summary>
        private sealed class MemoryReplica : KnowledgeSyncProvider, INotifyingChangeApplierTarget, IChangeDataRetriever
        {
            /// <summary>
            /// By is the replica that made the version and Tick is its tick there; a deleted item
            /// stays in the dictionary as a tombstone with Deleted set.
            /// </summary>
            private sealed class Item { public SyncId By; public ulong Tick; public string Value; public bool Deleted; }

            /// <summary>
            /// A single format group is used for the replica id, item ids, knowledge and batches.
            /// </summary>
            private readonly SyncIdFormatGroup formats = new SyncIdFormatGroup();
            private readonly Dictionary<SyncId, Item> items = new Dictionary<SyncId, Item>();
            /// <summary>
            /// Changes not yet sent in the current session: null until the first GetChangeBatch,
            /// and reset by BeginSession.
            /// </summary>
            private List<ItemChange> pending;
            /// <summary>
            /// Local tick counter, raised by one on each Write.
            /// </summary>
            private ulong tick;

            public MemoryReplica()
            {
                Id = new SyncId(Guid.NewGuid());
                // Knowledge starts out knowing this replica up to tick 0, which means nothing yet.
                Knowledge = new SyncKnowledge(formats, Id, 0);
            }

            public SyncId Id { get; }
            public SyncKnowledge Knowledge { get; private set; }
            /// <summary>
            /// Used when this replica is the destination; the orchestrator passes it to the
            /// source's GetChangeBatch, as the upload test shows with the remote's size of 2.
            /// </summary>
            public uint BatchSize { get; set; } = 100;
            public int BatchesApplied { get; private set; }
            public List<SaveChangeAction> Actions { get; } = new List<SaveChangeAction>();
            /// <summary>
            /// When set, every SaveItemChange throws this exception instead of storing the change.
            /// </summary>
            public Exception FailWith { get; set; }
            /// <summary>
            /// SyncSessionStatus as seen in EndSession; the tests expect null after a successful
            /// session.
            /// </summary>
            public Exception EndStatus { get; private set; }

            public void Write(string key, string value, bool deleted = false)
            {
                // For example, the third write gets tick 3, and the knowledge then covers this
                // replica up to 3, which the upload test checks on the destination.
                items[Key(key)] = new Item { By = Id, Tick = ++tick, Value = value, Deleted = deleted };
                Knowledge.Combine(new SyncKnowledge(formats, Id, tick));
            }

            public string Read(string key)
            {
                // A missing item and a tombstone both read as null.
                return items.TryGetValue(Key(key), out Item item) && !item.Deleted ? item.Value : null;
            }

            public override SyncIdFormatGroup IdFormats => formats;

            public override void BeginSession(SyncProviderPosition position, SyncSessionContext syncSessionContext) => pending = null;

            public override void EndSession(SyncSessionContext syncSessionContext) => EndStatus = syncSessionContext.SyncSessionStatus;

            public override void GetSyncBatchParameters(out uint batchSize, out SyncKnowledge knowledge)
            {
                batchSize = BatchSize;
                knowledge = Knowledge;
            }

            public override ChangeBatch GetChangeBatch(uint batchSize, SyncKnowledge destinationKnowledge, out object changeDataRetriever)
            {
                // The snapshot of every item, tombstones included, is taken on the first batch of
                // a session; the applier on the destination drops what that side already knows.
                pending = pending ?? items.Select(i => Change(i.Key, i.Value)).ToList();
                ChangeBatch batch = new ChangeBatch(formats, Knowledge, new ForgottenKnowledge());
                batch.BeginUnorderedGroup();
                // With three items and a batch size of 2, the first batch takes a and b and leaves
                // c; the second takes c and is marked as the last.
                pending.Take((int)batchSize).ToList().ForEach(batch.AddChange);
                pending = pending.Skip((int)batchSize).ToList();
                batch.EndUnorderedGroup(Knowledge, pending.Count == 0);
                if (pending.Count == 0)
                    batch.SetLastBatch();
                batch.BatchWorkEstimate = (uint)batch.Count();
                // For the first of those batches the figures are 2 and 2+1=3, which the upload
                // test sees as completed 2 of 3 total.
                batch.RemainingSessionWorkEstimate = batch.BatchWorkEstimate + (uint)pending.Count;
                changeDataRetriever = this;
                return batch;
            }

            public override void ProcessChangeBatch(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, object changeDataRetriever, SyncCallbacks syncCallbacks, SyncSessionStatistics sessionStatistics)
            {
                BatchesApplied++;
                // The applier uses this replica's knowledge to skip known changes and detect
                // conflicts, then calls back into this object to save items and store the updated
                // knowledge.
                new NotifyingChangeApplier(formats).ApplyChanges(resolutionPolicy, sourceChanges, (IChangeDataRetriever)changeDataRetriever, Knowledge, new ForgottenKnowledge(), this, null, syncCallbacks);
            }

            public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
            {
                // The stored item is turned into a change with its own author and tick so that the
                // applier can compare versions.
                destinationVersion = items.TryGetValue(sourceChange.ItemId, out Item item) ? Change(sourceChange.ItemId, item) : null;
                return destinationVersion != null;
            }

            public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
            {
                if (FailWith != null)
                    throw FailWith;
                Actions.Add(saveChangeAction);
                // The item keeps the source's replica id and tick, so a later sync in the other
                // direction can recognise it as already known.
                items[change.ItemId] = new Item { By = change.ReplicaId, Tick = change.ChangeVersion.TickCount, Value = (string)context.ChangeData, Deleted = change.ChangeKind == ChangeKind.Deleted };
            }

            /// <summary>
            /// Replaces the knowledge with what the applier computed; this is how a destination
            /// learns everything the source knew.
            /// </summary>
            public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge) => Knowledge = knowledge;

            /// <summary>
            /// Called on the source through the retriever returned by GetChangeBatch.
            /// </summary>
            public object LoadChangeData(LoadChangeContext loadChangeContext) => items[loadChangeContext.ItemChange.ItemId].Value;

            public IChangeDataRetriever GetDataRetriever() => this;
            public ulong GetNextTickCount() => throw new NotSupportedException();
            public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context) => throw new NotSupportedException();
            public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge) => throw new NotSupportedException();

            private ItemChange Change(SyncId itemId, Item item) =>
                new ItemChange(formats, item.By, itemId, item.Deleted ? ChangeKind.Deleted : ChangeKind.Update, new SyncVersion(0, item.Tick), new SyncVersion(0, item.Tick));

            /// <summary>
            /// UTF-8 bytes of the key, used as a variable-length item id.
            /// </summary>
            private static SyncId Key(string key) => new SyncId(Encoding.UTF8.GetBytes(key), true);
        }

        /// <summary>
        /// Returns the orchestrator states in the order StateChanged raised them.
        /// </summary>
        private static List<SyncOrchestratorState> Sync(MemoryReplica local, MemoryReplica remote, SyncDirectionOrder direction)
        {
            var states = new List<SyncOrchestratorState>();
            var orchestrator = new SyncOrchestrator { LocalProvider = local, RemoteProvider = remote, Direction = direction };
            orchestrator.StateChanged += (o, e) => states.Add(e.NewState);
            orchestrator.Synchronize();
            return states;
        }

        [Fact]
        public void Upload_moves_the_changes_in_batches_and_the_destination_learns_the_source_knowledge()
        {
            var local = new MemoryReplica();
            var remote = new MemoryReplica { BatchSize = 2 };
            local.Write("a", "1");
            local.Write("b", "2");
            local.Write("c", "3");
            var progress = new List<uint>();
            var orchestrator = new SyncOrchestrator { LocalProvider = local, RemoteProvider = remote, Direction = SyncDirectionOrder.Upload };
            // Packs completed and total work into one number: for example, 23 means 2 of 3 done.
            orchestrator.SessionProgress += (o, e) => progress.Add(e.CompletedWork * 10 + e.TotalWork);

            orchestrator.Synchronize();

            Assert.Equal(new[] { "1", "2", "3" }, new[] { remote.Read("a"), remote.Read("b"), remote.Read("c") });
            // Three items at the destination's batch size of 2 take two batches.
            Assert.Equal(2, remote.BatchesApplied);
            Assert.Equal(new uint[] { 23, 33 }, progress.ToArray());
            Assert.True(remote.Knowledge.Contains(local.Id, 3));
            Assert.Null(remote.EndStatus);

            // What the destination knows is not applied again.
            remote.Actions.Clear();
            // The source offers all three items again, but the remote's knowledge already holds
            // them, so SaveItemChange is never called.
            orchestrator.Synchronize();
            Assert.Empty(remote.Actions);
        }

        [Theory]
        [InlineData(SyncDirectionOrder.Upload, true, false, new[] { SyncOrchestratorState.UploadingChanges, SyncOrchestratorState.Ready })]
        [InlineData(SyncDirectionOrder.Download, false, true, new[] { SyncOrchestratorState.DownloadingChanges, SyncOrchestratorState.Ready })]
        [InlineData(SyncDirectionOrder.UploadAndDownload, true, true, new[] { SyncOrchestratorState.UploadingChanges, SyncOrchestratorState.DownloadingChanges, SyncOrchestratorState.Ready })]
        [InlineData(SyncDirectionOrder.DownloadAndUpload, true, true, new[] { SyncOrchestratorState.DownloadingChanges, SyncOrchestratorState.UploadingChanges, SyncOrchestratorState.Ready })]
        public void Direction_decides_which_side_receives_and_in_which_order(SyncDirectionOrder direction, bool uploaded, bool downloaded, SyncOrchestratorState[] states)
        {
            var local = new MemoryReplica();
            var remote = new MemoryReplica();
            local.Write("fromLocal", "L");
            remote.Write("fromRemote", "R");

            // The trailing Ready state is expected in every direction; only the uploading and
            // downloading states and their order vary.
            Assert.Equal(states, Sync(local, remote, direction).ToArray());
            Assert.Equal(uploaded ? "L" : null, remote.Read("fromLocal"));
            Assert.Equal(downloaded ? "R" : null, local.Read("fromRemote"));
        }

        [Theory]
        [InlineData(ConflictResolutionPolicy.SourceWins, "local")]
        [InlineData(ConflictResolutionPolicy.DestinationWins, "remote")]
        public void Changes_on_both_sides_conflict_and_the_destination_policy_settles_them(ConflictResolutionPolicy policy, string winner)
        {
            var local = new MemoryReplica();
            var remote = new MemoryReplica();
            // The policy is set on the remote, which is the destination in both uploads.
            remote.Configuration.ConflictResolutionPolicy = policy;
            local.Write("x", "first");
            local.Write("y", "first");
            Sync(local, remote, SyncDirectionOrder.Upload);

            local.Write("x", "local");
            // The remote writes x without knowing local's new version of x, so the two versions
            // conflict.
            remote.Write("x", "remote");
            // y changes only on local, over a version the remote received in the first upload.
            local.Write("y", "update");
            Sync(local, remote, SyncDirectionOrder.Upload);

            Assert.Equal(winner, remote.Read("x"));
            // An update of a version the source knew is no conflict: it is applied under every policy.
            Assert.Equal("update", remote.Read("y"));

            // Both sides end up with the winner once the other direction has run.
            Sync(local, remote, SyncDirectionOrder.Download);
            Assert.Equal(winner, local.Read("x"));
        }

        [Fact]
        public void Creates_updates_and_deletes_reach_the_destination_with_their_save_actions()
        {
            var local = new MemoryReplica();
            var remote = new MemoryReplica();
            local.Write("kept", "1");
            local.Write("gone", "1");
            Sync(local, remote, SyncDirectionOrder.Upload);
            local.Write("kept", "2");
            local.Write("gone", null, deleted: true);
            local.Write("new", "1");
            remote.Actions.Clear();

            Sync(local, remote, SyncDirectionOrder.Upload);

            // An item the remote already has, one deleted on local, and one unknown to the remote
            // map to these three save actions in turn.
            Assert.Equal(new[] { SaveChangeAction.UpdateVersionAndData, SaveChangeAction.DeleteAndStoreTombstone, SaveChangeAction.Create }, remote.Actions.ToArray());
            Assert.Equal("2", remote.Read("kept"));
            Assert.Null(remote.Read("gone"));
        }

        [Fact]
        public void A_failing_destination_ends_both_sessions_with_the_error_and_Synchronize_throws_it()
        {
            var local = new MemoryReplica();
            var remote = new MemoryReplica { FailWith = new InvalidOperationException("disk full") };
            local.Write("a", "1");
            var states = new List<SyncOrchestratorState>();
            var orchestrator = new SyncOrchestrator { LocalProvider = local, RemoteProvider = remote, Direction = SyncDirectionOrder.UploadAndDownload };
            orchestrator.StateChanged += (o, e) => states.Add(e.NewState);

            // The failure comes from SaveItemChange on the remote during the upload, which is the
            // first leg.
            var thrown = Assert.Throws<InvalidOperationException>(() => orchestrator.Synchronize());

            Assert.Same(remote.FailWith, local.EndStatus);
            Assert.Same(remote.FailWith, remote.EndStatus);
            Assert.Same(remote.FailWith, thrown);
            // No downloading state is raised: the upload failure ends the sync before the second
            // direction starts.
            Assert.Equal(new[] { SyncOrchestratorState.UploadingChanges, SyncOrchestratorState.Ready }, states.ToArray());
        }
    }
}
