namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// What is synchronized: of an entity (its SyncBehavior, stored by name) or of a whole session.
    /// The values up to DataOnly are the ones an entity accepts.
    /// </summary>
    public enum SyncContent
    {
        None = 0,
        ModelAndData = 1,
        ModelOnly = 2,
        DataUploadOnly = 3,
        DataOnly = 4,

        // Names under which callers ask for the same content.
        NoSync = None,
        Schema = ModelOnly,
        Data = DataOnly,
        DataAndUserSettings = ModelAndData
    }
}
