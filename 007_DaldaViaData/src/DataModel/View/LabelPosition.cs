namespace DaldaVia.Data.DataModel.View
{
    /// <summary>Where a cell shows its label.</summary>
    public enum LabelPosition
    {
        Left,
        Top,
        Bottom,
        Behind
    }
}
