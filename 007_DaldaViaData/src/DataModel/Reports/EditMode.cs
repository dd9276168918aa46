namespace DaldaVia.Data.DataModel.Reports
{
    /// <summary>How the rows of a list are edited.</summary>
    public enum EditMode
    {
        None,
        Edit,
        AllowEdit,
        Cell,
        ListItemOnly,
        PopupEditor,
        SplitView,
        ReadDependencies
    }
}
