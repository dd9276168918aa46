/*
 * Numeric literal node.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    /// <summary>
    /// Numeric literal node that keeps its value as a decimal, preserving exact digits. Accept
    /// dispatches to VisitDecimalConstant.
    /// </summary>
    public class DecimalConstant : Constant
    {
        public DecimalConstant(decimal value)
        {
            Value = value;
        }

        public decimal Value { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitDecimalConstant(this);
        }
    }
}
