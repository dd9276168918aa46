/*
 * Copies newly created blobs between the server and client blob storages during a sync, acting as
 * the save target for a Sync Framework change applier. Each change from SaveItemChange is queued
 * on a ParallelBlobTransfer built in the constructor. FinishChanges waits for that transfer, then
 * removes the blobs that finished from the client database's fetch queue. StoreKnowledgeForScope
 * does nothing, and the other members of the target interface throw NotSupportedException.
 */
using Microsoft.Synchronization;
using System;
using System.Linq;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.Sync
{
    internal sealed class BlobChangeApplier : INotifyingChangeApplierTarget
    {
        SyncIdFormatGroup syncIdFormatGroup;
        SyncSession syncSession;
        PartnerType partnerType;
        ParallelBlobTransfer parallelTransfer;

        public BlobChangeApplier(SyncSession syncSession, PartnerType partnerType, SyncIdFormatGroup syncIdFormatGroup)
        {
            this.syncSession = syncSession;
            this.partnerType = partnerType;
            this.syncIdFormatGroup = syncIdFormatGroup;

            // With a server partner, blobs are read from server storage and written to client
            // storage; with any other partner the direction is reversed.
            var source = this.partnerType == PartnerType.Server ? this.syncSession.ServerDataContext.DbClient.BlobStorage : this.syncSession.ClientDataContext.DbClient.BlobStorage;
            var target = this.partnerType == PartnerType.Server ? this.syncSession.ClientDataContext.DbClient.BlobStorage : this.syncSession.ServerDataContext.DbClient.BlobStorage;
            parallelTransfer = new ParallelBlobTransfer(source, target, syncSession.BlobRetryInfo);
        }

        public SyncIdFormatGroup IdFormats
        {
            get
            {
                return syncIdFormatGroup;
            }
        }

        public IChangeDataRetriever GetDataRetriever()
        {
            throw new NotSupportedException();
        }

        public ulong GetNextTickCount()
        {
            throw new NotSupportedException();
        }

        public void SaveChangeWithChangeUnits(ItemChange change, SaveChangeWithChangeUnitsContext context)
        {
            throw new NotSupportedException();
        }

        public void SaveConflict(ItemChange conflictingChange, object conflictingChangeData, SyncKnowledge conflictingChangeKnowledge)
        {
            throw new NotSupportedException();
        }

        public void SaveItemChange(SaveChangeAction saveChangeAction, ItemChange change, SaveChangeContext context)
        {
            // Only creations are handled, because blobs are only copied here; updates and deletes
            // throw ArgumentException.
            if (saveChangeAction != SaveChangeAction.Create)
                throw new ArgumentException("Unhandled change action", "saveChangeAction");

            // The change data must be a BlobIdentification, such as the one
            // BlobChangeDataRetriever.LoadChangeData returns; any other type makes the cast throw
            // InvalidCastException.
            var blobIdentification = (BlobIdentification)context.ChangeData;
            // Queues the copy rather than running it here, so the copy may still be in progress
            // when this method returns.
            parallelTransfer.Enqueue(blobIdentification);
        }

        public void FinishChanges()
        {
            // Waits before reading FinishedBlobs so that the list holds every completed copy;
            // blobs that did not finish are not removed from the fetch queue.
            parallelTransfer.WaitToFinish();

            // delete all sync items with succesfull blob transfer from the sync blob fetch queue
            var blobIds = parallelTransfer.FinishedBlobs.Select(x => x.BlobId);
            ((Database.SqlCompactDbClient)syncSession.ClientDataContext.DbClient).RemoveBlobsFromFetchQueue(partnerType == PartnerType.Server, blobIds);
        }

        public void StoreKnowledgeForScope(SyncKnowledge knowledge, ForgottenKnowledge forgottenKnowledge)
        {
        }

        public bool TryGetDestinationVersion(ItemChange sourceChange, out ItemChange destinationVersion)
        {
            throw new NotSupportedException();
        }
    }
}
