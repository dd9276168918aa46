namespace DaldaVia.Data.DataModel.View
{
    /// <summary>Where a hyperlink or an editor opens its target.</summary>
    public enum DockPosition
    {
        Left,
        Top,
        Right,
        Bottom,
        BottomDocked,
        Fill,
        Center,
        Document,
        Tab,
        Floating,
        Window,
        Pop,
        New,
        InSourcePane
    }
}
