/*
 * Aggregation over one expression; Count has no Parameter.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    /// <summary>
    /// Expression node for an aggregation such as Sum or CountDistinct over Parameter. Parameter is
    /// stored unchecked and may be null, as for Count. Accept dispatches to
    /// VisitAggregationFunctionCall.
    /// </summary>
    public class AggregationFunctionCall : Expression
    {
        public AggregationFunctionCall(AggregationFunctionCallType type, Expression parameter)
        {
            Type = type;
            Parameter = parameter;
        }

        public AggregationFunctionCallType Type { get; private set; }

        public Expression Parameter { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitAggregationFunctionCall(this);
        }
    }
}
