namespace DaldaVia.Data.DataModel
{
    /// <summary>The aggregate functions of TCQL queries.</summary>
    public enum AggregateFunction
    {
        Sum,
        Min,
        Max,
        Average,
        Count,
        CountDistinct
    }
}
