// Stand-in for the Sync Framework change applier: decides per source change what the destination saves.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Synchronization
{
    public enum ConflictResolutionPolicy
    {
        DestinationWins,
        SourceWins
    }

    public enum SaveChangeAction
    {
        Create,
        UpdateVersionAndData,
        UpdateVersionOnly,
        DeleteAndStoreTombstone
    }

    /// <summary>
    /// Hands out the data of the changes of a batch.
    /// </summary>
    public interface IChangeDataRetriever
    {
        SyncIdFormatGroup IdFormats { get; }

        object LoadChangeData(LoadChangeContext loadChangeContext);
    }

    /// <summary>
    /// The destination's side of applying changes.
    /// </summary>
    public interface INotifyingChangeApplierTarget
    {
        SyncIdFormatGroup IdFormats { get; }

        IChangeDataRetriever GetDataRetriever();

        ulong GetNextTickCount();

        bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion);

        void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context);

        void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context);

        void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge);

        void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge);
    }

    public sealed class LoadChangeContext
    {
        internal LoadChangeContext(ItemChange itemChange)
        {
            ItemChange = itemChange;
        }

        public ItemChange ItemChange { get; private set; }
    }

    public sealed class SaveChangeContext
    {
        internal SaveChangeContext(object changeData)
        {
            ChangeData = changeData;
        }

        /// <summary>
        /// The data of the change (null for deletes).
        /// </summary>
        public object ChangeData { get; private set; }
    }

    /// <summary>
    /// Context of a change saved unit by unit; no change of this replacement has change units.
    /// </summary>
    public sealed class SaveChangeWithChangeUnitsContext
    {
        private SaveChangeWithChangeUnitsContext()
        {
        }
    }

    /// <summary>
    /// Callbacks of the destination during a batch.
    /// </summary>
    public class SyncCallbacks
    {
    }

    /// <summary>
    /// Applies a batch to a destination: a change the destination knows is skipped; an item the
    /// destination does not hold is created (or its tombstone stored); a change to an item whose
    /// local version the source did not know is a conflict, settled by the policy.
    /// </summary>
    public class NotifyingChangeApplier
    {
        public NotifyingChangeApplier(SyncIdFormatGroup idFormats)
        {
        }

        /// <summary>
        /// Applies the changes, asking the target for the local versions.
        /// </summary>
        public void ApplyChanges(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, SyncKnowledge destinationKnowledge,
            ForgottenKnowledge destinationForgottenKnowledge, INotifyingChangeApplierTarget changeApplierTarget, SyncSessionContext syncSessionContext, SyncCallbacks syncCallbacks)
        {
            IEnumerable<ItemChange> localVersions = sourceChanges.Select(change => changeApplierTarget.TryGetDestinationVersion(change, out ItemChange local) ? local : null);
            ApplyChanges(resolutionPolicy, sourceChanges, changeDataRetriever, localVersions, destinationKnowledge, destinationForgottenKnowledge, changeApplierTarget, syncSessionContext, syncCallbacks);
        }

        /// <summary>
        /// Applies the changes with the given local versions, one per source change in the same order.
        /// </summary>
        public void ApplyChanges(ConflictResolutionPolicy resolutionPolicy, ChangeBatch sourceChanges, IChangeDataRetriever changeDataRetriever, IEnumerable<ItemChange> localVersions,
            SyncKnowledge destinationKnowledge, ForgottenKnowledge destinationForgottenKnowledge, INotifyingChangeApplierTarget changeApplierTarget, SyncSessionContext syncSessionContext, SyncCallbacks syncCallbacks)
        {
            SyncKnowledge sourceKnowledge = sourceChanges.SourceKnowledge;

            using (IEnumerator<ItemChange> locals = localVersions.GetEnumerator())
            {
                foreach (ItemChange change in sourceChanges)
                {
                    ItemChange local = locals.MoveNext() ? locals.Current : null;
                    if (destinationKnowledge.Contains(change.GetChangeReplica(sourceKnowledge), change.ChangeVersion.TickCount))
                        continue;

                    bool isKnown = local != null && local.ChangeKind != ChangeKind.UnknownItem;
                    bool isConflict = isKnown && !sourceKnowledge.Contains(local.GetChangeReplica(destinationKnowledge), local.ChangeVersion.TickCount);
                    if (isConflict && resolutionPolicy == ConflictResolutionPolicy.DestinationWins)
                        continue;

                    SaveChangeAction action;
                    object changeData = null;
                    if (change.ChangeKind == ChangeKind.Deleted)
                    {
                        action = isKnown && local.ChangeKind == ChangeKind.Deleted ? SaveChangeAction.UpdateVersionOnly : SaveChangeAction.DeleteAndStoreTombstone;
                    }
                    else
                    {
                        action = isKnown ? SaveChangeAction.UpdateVersionAndData : SaveChangeAction.Create;
                        changeData = changeDataRetriever.LoadChangeData(new LoadChangeContext(change));
                    }
                    changeApplierTarget.SaveItemChange(action, change, new SaveChangeContext(changeData));
                }
            }

            SyncKnowledge knowledge = destinationKnowledge.Clone();
            if (sourceChanges.IsGroupComplete)
                knowledge.Combine(sourceKnowledge);
            changeApplierTarget.StoreKnowledgeForScope(knowledge, destinationForgottenKnowledge);
        }
    }
}
