namespace DaldaVia.Data.DataModel.Triggers
{
    public enum TriggerType
    {
        BeforeSave,
        AfterSave,
        Manual,

        // Names under which the features ask for the same kinds.
        OnInsertUpdate = BeforeSave,
        ObjectTrigger = BeforeSave,
        OnDeleteUpdate = AfterSave
    }
}
