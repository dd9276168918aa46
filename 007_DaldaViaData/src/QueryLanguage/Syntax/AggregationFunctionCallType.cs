/*
 * Kinds of aggregation a select member can apply.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public enum AggregationFunctionCallType
    {
        Avg,
        Sum,
        Min,
        Max,
        Count,
        CountDistinct
    }
}
