/*
 * One sort clause: an expression that must not be null, plus a sort direction. Both are set once,
 * so changing either one means building a new node, as Modifier does.
 */
using System;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class OrderByExpression : Node
    {
        public OrderByExpression(Expression expression, SortDirection sortDirection)
        {
            if (expression == null)
                throw new ArgumentException("expression");

            Expression = expression;
            SortDirection = sortDirection;
        }

        public Expression Expression { get; private set; }

        public SortDirection SortDirection { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitOrderByExpression(this);
        }
    }
}
