namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// Where a binary property keeps its content: in its database column (inline) or in the blob storage
    /// (out of line). Each place has two names, both used by callers.
    /// </summary>
    public enum StorageType
    {
        InlineStorage,
        DatabaseStore = InlineStorage,
        OutOfLineStorage,
        BlobStore = OutOfLineStorage
    }
}
