namespace DaldaVia.Data.DataModel
{
    public enum IntervalHandling
    {
        OnlyContained,
        Partial,
        Extend
    }
}
