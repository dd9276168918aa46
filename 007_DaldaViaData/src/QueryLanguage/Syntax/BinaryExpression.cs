/*
 * Two operand expressions joined by an operator. The printer puts every binary expression in its
 * own parentheses.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class BinaryExpression : Expression
    {
        public BinaryExpression(Expression left, BinaryOperator op, Expression right)
        {
            Left = left;
            Operator = op;
            Right = right;
        }

        public Expression Left { get; private set; }

        public BinaryOperator Operator { get; private set; }

        public Expression Right { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitBinaryExpression(this);
        }
    }
}
