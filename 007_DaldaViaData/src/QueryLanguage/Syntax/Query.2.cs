/*
 * Holds one query: an optional alias, a required source, an optional where condition, ordering,
 * skip/take and options, and a required select. Accept hands the node to a visitor, and ToTCQL
 * renders the whole tree as query text through SyntaxASTToTCQL.
 */
using System;
using System.Linq;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class Query : Expression
  {
    /// <summary>
    /// This overload leaves SkipAndTake null, so the converter writes no Skip or Take; any other
    /// null optional part is likewise left out of the output.
    /// </summary>
    public Query(string alias, QuerySource source, Expression whereCondition, OrderBy orderBy, Select select, QueryOptions queryOptions)
    {
      if (source == null)
      {
        throw new ArgumentException("source");
      } 

      if (select == null)
      {
        throw new ArgumentException("select");
      }

      this.Alias = alias;
      this.Source = source;
      this.WhereCondition = whereCondition;
      this.Select = select;
      this.OrderBy = orderBy;
      this.QueryOptions = queryOptions;
    }

    public Query(string alias, QuerySource source, Expression whereCondition, OrderBy orderBy, SkipAndTake skipAndTake, Select select, QueryOptions queryOptions)
    {
      if (source == null)
      {
        throw new ArgumentException("source");
      }
      if (select == null)
      {
        throw new ArgumentException("select");
      }

      this.Alias = alias;
      this.Source = source;
      this.WhereCondition = whereCondition;
      this.SkipAndTake = skipAndTake;
      this.Select = select;
      this.OrderBy = orderBy;
      this.QueryOptions = queryOptions;
    }

    /// <summary>
    /// When null, the converter makes an alias from the first letter of the source name, numbered
    /// if an enclosing query already uses it.
    /// </summary>
    public string Alias { get; private set; }

    /// <summary>Represents what data from the database will be used.</summary>
    public QuerySource Source { get; private set; }

    /// <summary>Represents the filter condition if given.</summary>
    public Expression WhereCondition { get; private set; }

    /// <summary>Represents the Order By clause if given.</summary>
    public OrderBy OrderBy { get; private set; }

    /// <summary>Represents the Skip/Take clause if given.</summary>
    public SkipAndTake SkipAndTake { get; private set; }

    /// <summary>Represents the subsequent select part, i.e. what is to be returned.</summary>
    public Select Select { get; private set; }

    public QueryOptions QueryOptions { get; private set; }

    public override Node Accept(Visitor visitor)
    {
      return visitor.VisitQuery(this);
    }

    /// <summary>
    /// A fresh converter starts with an empty alias stack, so this outermost query gets no
    /// parentheses while any query nested inside it does.
    /// </summary>
    public string ToTCQL()
    {
      SyntaxASTToTCQL converter = new SyntaxASTToTCQL();
      converter.VisitQuery(this);
      return converter.Result;
    }
  }
}
