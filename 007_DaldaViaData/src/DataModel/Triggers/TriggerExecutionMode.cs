namespace DaldaVia.Data.DataModel.Triggers
{
    public enum TriggerExecutionMode
    {
        OnEverySave,
        Once,
        OnClient,
        OnServer,

        // Names under which the features ask for a trigger that runs for each saved object.
        Python = OnEverySave,
        Sql = OnEverySave,
        Manual = OnEverySave,
        ImmediateAsynchronous = OnEverySave
    }
}
