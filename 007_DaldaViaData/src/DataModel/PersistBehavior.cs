namespace DaldaVia.Data.DataModel
{
    /// <summary>How a model element is persisted: Full has a table or column, MetadataOnly only its model rows, None nothing.</summary>
    public enum PersistBehavior
    {
        Full,
        MetadataOnly,
        None,
        OneRowPerClient
    }
}
