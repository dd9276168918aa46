namespace DaldaVia.Data.DataModel
{
    public enum StorageType
    {
        DatabaseStore,
        BlobStore
    }
}
