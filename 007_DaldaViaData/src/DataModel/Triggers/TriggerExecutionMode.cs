namespace DaldaVia.Data.DataModel.Triggers
{
    public enum TriggerExecutionMode
    {
        OnEverySave,
        Once,
        OnClient,
        OnServer
    }
}
