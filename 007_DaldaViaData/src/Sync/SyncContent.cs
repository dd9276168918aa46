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

        // Names under which callers ask for the same content. The sync manager's sync (Data) takes the model's changes
        // before the data: it reports a model step and lists the entities the download brings.
        NoSync = None,
        Schema = ModelOnly,
        Data = ModelAndData,
        DataAndUserSettings = DataOnly
    }
}
