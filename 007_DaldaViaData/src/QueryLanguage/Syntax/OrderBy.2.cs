/*
 * Holds the ordered sort expressions of an Order By clause in a read-only collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class OrderBy : Node
  {
    public OrderBy(IEnumerable<OrderByExpression> expressions)
    {
      if (expressions == null)
      {
        throw new ArgumentException("expressions");
      }

      // An empty list is accepted; the converter then writes no Order By text for it.
      this.Expressions = new ReadOnlyCollection<OrderByExpression>(expressions.ToArray());
    }

    public ReadOnlyCollection<OrderByExpression> Expressions { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitOrderBy(this);
    }
  }
}
