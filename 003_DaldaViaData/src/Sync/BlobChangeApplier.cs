/*
 * Applies file attachment (blob) changes during sync by queuing each created blob for parallel
 * copying between the two partners' blob storages. Sync Framework calls SaveItemChange for each
 * change and FinishChanges at the end. FinishChanges waits for all transfers and removes the
 * finished blobs from the client's fetch queue. Only creates are supported; other change actions
 * and most target members throw.
 */
using Microsoft.Synchronization;
using System;
using System.Linq;

namespace DaldaVia.Data.Sync
{
    internal sealed class BlobChangeApplier : INotifyingChangeApplierTarget
    {
        private SyncIdFormatGroup syncIdFormatGroup;
        private SyncSession syncSession;
        private PartnerType partnerType;
        private ParallelBlobTransfer parallelTransfer;

        public BlobChangeApplier(SyncSession syncSession, PartnerType partnerType, SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;
            this.syncIdFormatGroup = syncIdFormatGroup;

            // With PartnerType.Server, blobs flow from the server's storage into the client's; any
            // other value reverses the direction.
            var sourceBlobStorage = this.partnerType == PartnerType.Server ? this.syncSession.ServerDataContext.DbClient.BlobStorage : this.syncSession.ClientDataContext.DbClient.BlobStorage;
            var targetBlobStorage = this.partnerType == PartnerType.Server ? this.syncSession.ClientDataContext.DbClient.BlobStorage : this.syncSession.ServerDataContext.DbClient.BlobStorage;

            // Retry settings come from the session, which copies them from
            // SyncSettings.BlobRetryInfo; by default they are null.
            this.parallelTransfer = new ParallelBlobTransfer(sourceBlobStorage, targetBlobStorage, this.syncSession.BlobRetryInfo);
        }

        public SyncIdFormatGroup IdFormats { get { return this.syncIdFormatGroup; } }

        public IChangeDataRetriever GetDataRetriever()
        {
            throw new NotImplementedException();
        }

        public ulong GetNextTickCount()
        {
            throw new NotImplementedException();
        }

        public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context)
        {
            throw new NotImplementedException();
        }

        public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotImplementedException();
        }

        public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
        {
            switch (saveChangeAction)
            {
                case SaveChangeAction.Create:
                    // ChangeData carries the BlobIdentification supplied by the data retriever for
                    // this item.
                    var blobId = (Database.BlobIdentification)context.ChangeData;
                    // Transfers are only queued here; FinishChanges waits for them to complete.
                    this.parallelTransfer.Enqueue(blobId);
                    break;

                default:
                    // Updates and deletes of blobs are rejected, so a batch that contains them
                    // fails.
                    throw new ArgumentException("Unhandled change action", "saveChangeAction");
            }
        }

        public void FinishChanges()
        {
            // Blocks until every queued transfer has completed, so FinishedBlobs holds the final
            // set.
            this.parallelTransfer.WaitToFinish();
            // Only ids in FinishedBlobs are passed on. The cast to SqlCompactDbClient throws if
            // the client uses another DbClient, and the boolean is true when this applier receives
            // blobs from the server.
            var blobIds = this.parallelTransfer.FinishedBlobs.Select(x => x.BlobId);

            // remove blobs from fetch queue on the client, after they've been downloaded
            ((SqlCompactDbClient)this.syncSession.ClientDataContext.DbClient).RemoveBlobsFromFetchQueue(partnerType == PartnerType.Server, blobIds);
           
        }

        public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge)
        {
            // empty
        }

        public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
        {
            throw new NotImplementedException();
        }
    }
}
