/*
 * Ordered list of sort clauses. The caller's sequence is copied once into a read-only list, so
 * clause order follows the input order and index i matches the index Modifier compares.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class OrderBy : Node
    {
        public OrderBy(IEnumerable<OrderByExpression> expressions)
        {
            if (expressions == null)
                throw new ArgumentException("expressions");

            Expressions = new ReadOnlyCollection<OrderByExpression>(expressions.ToArray());
        }

        public ReadOnlyCollection<OrderByExpression> Expressions { get; private set; }

        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitOrderBy(this);
        }
    }
}
