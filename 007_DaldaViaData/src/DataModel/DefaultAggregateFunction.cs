/*
 * AggregateFunction's functions plus None, which as value zero is the default.
 */
namespace DaldaVia.Data.DataModel
{
    public enum DefaultAggregateFunction
    {
        None,
        Sum,
        Average,
        Min,
        Max,
        Count,
        CountDistinct
    }
}
