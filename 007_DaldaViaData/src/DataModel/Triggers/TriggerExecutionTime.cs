namespace DaldaVia.Data.DataModel.Triggers
{
    [System.Flags]
    public enum TriggerExecutionTime
    {
        None = 0,
        OnInsert = 1,
        OnUpdate = 2,
        OnDelete = 4,
        BeforeCommit = 8
    }
}
