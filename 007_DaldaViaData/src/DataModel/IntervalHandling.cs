namespace DaldaVia.Data.DataModel
{
    public enum IntervalHandling
    {
        OnlyContained,
        Partial,
        Extend,

        // The name under which the time functions ask for the clipped intervals.
        InclusiveOverlap = Partial
    }
}
