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
        Data,
        Tombstones,
        ChunkDownloadOrUpload,
        FlagDeadBlobs,
        FlagDeadBlobsInternal,
        DeleteDeadBlobs,
        DeleteDeadBlobsInternal
    }
}
