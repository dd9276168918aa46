namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// The step a synchronization session is in, reported with its progress.
    /// </summary>
    public enum SyncStep
    {
        NotStarted,
        Model,
        DataUpdate,
        DataDelete,
        Blobs,
        BlobCleanupClient,
        BlobCleanupServer,
        DeadCleanupClient,
        DeadCleanupServer,

        // Names under which the sync view (SyncManager) asks for the same steps.
        Data = DataUpdate,
        Tombstones = DataDelete,
        ChunkDownloadOrUpload = Blobs,
        DeleteDeadBlobs = BlobCleanupClient,
        FlagDeadBlobs = BlobCleanupServer,
        DeleteDeadBlobsInternal = DeadCleanupClient,
        FlagDeadBlobsInternal = DeadCleanupServer
    }
}
