namespace DaldaVia.Data.DataModel.Triggers
{
    public enum TriggerType
    {
        BeforeSave,
        AfterSave,
        Manual
    }
}
