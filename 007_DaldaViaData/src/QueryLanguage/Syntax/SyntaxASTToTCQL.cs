/*
 * Turns a syntax tree back into query text by walking it as a visitor and appending each piece to
 * one StringBuilder. VisitQuery drives the walk in clause order: From alias In source, Where,
 * Order By, Skip/Take, Select, then options, and each child's Accept calls back into the matching
 * Visit method here. A stack of query aliases is the shared state: VisitQuery pushes the current
 * query's alias before visiting its parts and pops it afterwards, so member accesses and alias
 * selects without an explicit alias resolve to the innermost query. The same stack decides when a
 * nested query needs parentheses and keeps generated aliases distinct. Every Visit method returns
 * the node it was given, unchanged.
 */
using System.Collections.Generic;
using DaldaVia.Common;
using System.Globalization;
using System.Linq;
using System.Text;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  public class SyntaxASTToTCQL : Visitor
  {
    /// <summary>
    /// Top is the innermost query being written; enumeration runs from the top down, which
    /// VisitBackReferenceSource relies on to reach the enclosing query.
    /// </summary>
    private Stack<string> aliasStack = new Stack<string>();
    private StringBuilder result;

    public SyntaxASTToTCQL()
    {
      this.result = new StringBuilder();
    }

    /// <summary>
    /// Text is appended to the given builder, so Result also includes whatever it held before.
    /// </summary>
    public SyntaxASTToTCQL(StringBuilder builder)
    {
      this.result = builder;
    }

    public string Result
    {
      get
      {
        return this.result.ToString();
      }
    }

    public override Query VisitQuery(Query query)
    {
      // A non-empty stack on entry means this query sits inside another query, so it is wrapped in
      // parentheses; the matching close is written after the pop below.
      if (aliasStack.Count > 0)
      {
        Write("(");
      }

      Write("From ");
      if (query.Alias == null)
      {
        var alias = CreateAlias(query);
        // The alias is pushed before the source and clauses are visited, because
        // VisitMemberAccess, VisitSelectAlias and VisitBackReferenceSource read it from the stack
        // top.
        aliasStack.Push(alias);
        Write(alias);
      }
      else
      {
        aliasStack.Push(query.Alias);
        Write(query.Alias);
      }

      Write(" In ");
      // The source is visited after the push, so for a back reference source the stack holds this
      // query's alias on top and the enclosing query's alias right below it.
      query.Source.Accept(this);
      if (query.WhereCondition != null)
      {
        this.Write(" Where ");
        query.WhereCondition.Accept(this);
      }
      if (query.OrderBy != null)
      {
        this.Write(" ");
        query.OrderBy.Accept(this);
      }

      if (query.SkipAndTake != null)
      {
        // No separating space is written here because VisitSkipAndTake puts a space before each
        // keyword itself.
        query.SkipAndTake.Accept(this);
      }

      this.Write(" ");
      query.Select.Accept(this);

      if (query.QueryOptions != null)
      {
        this.Write(" ");
        query.QueryOptions.Accept(this);
      }

      // Popping before the count check means a count above zero still signals an enclosing query,
      // which balances the opening parenthesis written on entry.
      aliasStack.Pop();
      if (aliasStack.Count > 0)
      {
        Write(")");
      }

      return query;
    }

    /// <summary>
    /// Builds an alias from the first letter of the source's entity or first back reference
    /// segment, then appends the smallest number from 1 upward that no alias on the stack uses.
    /// Example: a source named Order nested in a query aliased O gives O1; if O1 is also on the
    /// stack, O2.
    /// </summary>
    private string CreateAlias(Query query)
    {
      string result = null;
      var aliasGetter = new DelegateVisitor
      {
        OnEntitySource = entitySource =>
      {
        result = entitySource.EntityName.Substring(0, 1);
        return entitySource;
      }, 
      OnBackReferenceSource = backReferenceSource =>
      {
        result = backReferenceSource.MemberAccess.Segments.First().Substring(0, 1);
        return backReferenceSource;
      }, 
      OnDeadOfSource = deadOfSource =>
      {
        result = deadOfSource.EntityName.Substring(0, 1);
        return deadOfSource;
      }
      };

      aliasGetter.VisitAndConvert(query.Source);
      // Only aliases of enclosing queries on the stack are checked, not aliases used elsewhere,
      // and the comparison is case-sensitive.
      if (aliasStack.Contains(result))
      {
        var index = 1;
        var indexedAlias = result + index.ToString();
        while (aliasStack.Contains(indexedAlias))
        {
          index++;
          indexedAlias = result + index.ToString();
        }

        result = indexedAlias;
      }

      return result;
    }

    /// <summary>
    /// Writes Select, an optional Top(n), then either the given alias or the current query's alias.
    /// </summary>
    public override Select VisitSelectAlias(SelectAlias selectAlias)
    {
      Write("Select ");
      if (selectAlias.IsTopLimited)
      {
        Write(string.Format("Top({0}) ", selectAlias.TopCount));
      }

      if (selectAlias.AliasName == null)
      {
        // Peek needs a query on the stack, so a nameless alias select can only be written while
        // inside VisitQuery; an empty Stack throws InvalidOperationException.
        this.Write(this.aliasStack.Peek());
      }
      else
      {
        Write(selectAlias.AliasName);
      }

      return selectAlias;
    }

    /// <summary>
    /// Writes Select [Top(n) ]New [EntityName ]With {members}, with members joined by commas; an
    /// empty member list gives With {}.
    /// </summary>
    public override Select VisitSelectNewWith(SelectNewWith selectNewWith)
    {
      Write("Select ");
      if (selectNewWith.IsTopLimited)
      {
        Write(string.Format("Top({0}) ", selectNewWith.TopCount));
      }

      Write("New ");
      if (selectNewWith.EntityName != null)
      {
        Write(selectNewWith.EntityName);
        Write(" ");
      }

      Write("With {");
      if (selectNewWith.Members.Count > 0)
      {
        for (var i = 0; i < selectNewWith.Members.Count; i++)
        {
          selectNewWith.Members[i].Accept(this);
          if (i < selectNewWith.Members.Count - 1)
          {
            Write(", ");
          }
        }
      }

      Write("}");

      return selectNewWith;
    }

    /// <summary>
    /// An empty expression list writes nothing; otherwise Order By followed by the comma-separated
    /// sort expressions.
    /// </summary>
    public override OrderBy VisitOrderBy(OrderBy orderBy)
    {
      if (orderBy.Expressions.Count > 0)
      {
        Write("Order By ");
        for (int i = 0; i < orderBy.Expressions.Count; i++)
        {
          orderBy.Expressions[i].Accept(this);
          if (i < orderBy.Expressions.Count - 1)
          {
            Write(", ");
          }
        }
      }

      return orderBy;
    }

    /// <summary>
    /// Skip is written only when positive and Take only when not -1, so Skip 0 Take -1 adds no text
    /// while Take 0 is still written as Take 0.
    /// </summary>
    public override SkipAndTake VisitSkipAndTake(SkipAndTake skipAndTake)
    {
      if (skipAndTake.Skip > 0)
      {
        // The invariant culture keeps the numbers in plain digits whatever the current culture is.
        Write(string.Format(CultureInfo.InvariantCulture, " Skip {0}", skipAndTake.Skip));
      }

      if (skipAndTake.Take != -1)
      {
        Write(string.Format(CultureInfo.InvariantCulture, " Take {0}", skipAndTake.Take));
      }

      return skipAndTake;
    }

    /// <summary>
    /// Writes the sort expression followed by Asc or Desc; any other direction value adds no
    /// suffix.
    /// </summary>
    public override OrderByExpression VisitOrderByExpression(OrderByExpression orderBy)
    {
      orderBy.Expression.Accept(this);
      if (orderBy.SortDirection == SortDirection.Ascending)
      {
        Write(" Asc");
      }
      else if (orderBy.SortDirection == SortDirection.Descending)
      {
        Write(" Desc");
      }

      return orderBy;
    }

    public override QueryOptions VisitQueryOptions(QueryOptions queryOptions)
    {
      if (queryOptions.VersionInfoOnly)
      {
        Write("With (VersionInfoOnly)");
      }

      return queryOptions;
    }

    /// <summary>
    /// Include-all is written as .Include(*) without quotes, while a named relation is wrapped in
    /// single quotes, e.g. .Include('Lines').
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.EntitySourceInclude VisitEntitySourceIncludeRelation(EntitySourceIncludeRelation includeRelation)
    {
      if (includeRelation.IsIncludeAll)
      {
        this.Write(".Include(*)");
      }
      else
      {
        this.Write(string.Format(".Include('{0}')", includeRelation.RelationName));
      }

      return includeRelation;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.EntitySourceInclude VisitEntitySourceIncludeConditional(EntitySourceIncludeConditional includeConditional)
    {
      // The alias and name are inserted as raw text; a null alias becomes an empty string under
      // string.Format, giving .Include(, Name, condition).
      Write(string.Format(".Include({0}, {1}, ", includeConditional.BackReferenceAliasName, includeConditional.BackReferenceName));
      includeConditional.Condition.Accept(this);
      Write(")");
      return includeConditional;
    }

    /// <summary>
    /// Includes follow the entity name directly with no separator, e.g.
    /// Order.Include('Lines').Include(*).
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.QuerySource VisitEntitySource(EntitySource queryTableSource)
    {
      Write(queryTableSource.EntityName);
      foreach (EntitySourceInclude include in queryTableSource.Includes)
      {
        include.Accept(this);
      }

      return queryTableSource;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitBinaryExpression(BinaryExpression binaryExpression)
    {
      // Every binary expression gets its own parentheses, so nesting is kept without relying on
      // operator precedence; And over an Or on the right gives (a And (b Or c)).
      Write("(");
      binaryExpression.Left.Accept(this);
      switch (binaryExpression.Operator)
      {
        case BinaryOperator.AndAlso:
          Write(" And ");
          break;
        case BinaryOperator.OrElse:
          Write(" Or ");
          break;

        case BinaryOperator.Addition:
          Write(" + ");
          break;

        case BinaryOperator.Subtraction:
          Write(" - ");
          break;

        case BinaryOperator.Multiplication:
          Write(" * ");
          break;

        case BinaryOperator.Division:
          Write(" / ");
          break;

        case BinaryOperator.Less:
          Write(" < ");
          break;

        case BinaryOperator.LessEqual:
          Write(" <= ");
          break;

        case BinaryOperator.Equals:
          Write(" = ");
          break;

        case BinaryOperator.Different:
          Write(" <> ");
          break;

        case BinaryOperator.Like:
          Write(" Like ");
          break;

        case BinaryOperator.NotLike:
          Write(" Not Like ");
          break;

        case BinaryOperator.GreaterEqual:
          Write(" >= ");
          break;

        case BinaryOperator.Greater:
          Write(" > ");
          break;
        case BinaryOperator.In:
          Write(" In ");
          break;
        case BinaryOperator.NotIn:
          Write(" Not In ");
          break;
      }

      binaryExpression.Right.Accept(this);
      Write(")");
      return binaryExpression;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitAggregationFunctionCall(AggregationFunctionCall aggregateFunctionCall)
    {
      switch (aggregateFunctionCall.Type)
      {
        case AggregationFunctionCallType.Avg:
          Write("Avg(");
          break;
        case AggregationFunctionCallType.Sum:
          Write("Sum(");
          break;
        case AggregationFunctionCallType.Min:
          Write("Min(");
          break;
        case AggregationFunctionCallType.Max:
          Write("Max(");
          break;
        case AggregationFunctionCallType.Count:
          Write("Count(");
          break;
        case AggregationFunctionCallType.CountDistinct:
          Write("CountDistinct(");
          break;
      }

      // A null parameter gives empty parentheses, which is how Count() is written.
      if (aggregateFunctionCall.Parameter != null)
      {
        aggregateFunctionCall.Parameter.Accept(this);
      }

      Write(")");
      return aggregateFunctionCall;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitFunctionCall(FunctionCall functionCall)
    {
      // Function names are prefixed with a colon and the arguments are comma-separated, e.g.
      // :Name(a, b); no arguments give :Name().
      Write(string.Format(":{0}(", functionCall.FunctionName));
      if (functionCall.Arguments.Count > 0)
      {
        var arguments = functionCall.Arguments;
        for (int i = 0; i < arguments.Count; i++)
        {
          arguments[i].Accept(this);
          if (i < arguments.Count - 1)
          {
            Write(", ");
          }
        }
      }

      Write(")");
      return functionCall;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.MemberDeclaration VisitMemberDeclarationNamedExpression(MemberDeclarationNamedExpression namedExpression)
    {
      // Writes .Name = followed by the expression.
      Write(string.Format(".{0} = ", namedExpression.MemberName));
      namedExpression.Expression.Accept(this);
      return namedExpression;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.MemberDeclaration VisitMemberDeclaratorNamedIdentifier(MemberDeclarationNamedIdentifier namedIdentifier)
    {
      // Writes .Name = Identifier, with the identifier as raw text and no alias prefix.
      Write(string.Format(".{0} = {1}", namedIdentifier.Name, namedIdentifier.Identifier));
      return namedIdentifier;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.MemberDeclaration VisitMemberDeclarationForwarded(MemberDeclarationForwarded forwarded)
    {
      // A forwarded member is written as a plain member access, alias prefix included, with no
      // .Name = part.
      forwarded.MemberAccess.Accept(this);
      return forwarded;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitNull(NullConstant nullConstant)
    {
      Write("Null");
      return nullConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitBooleanConstant(BooleanConstant booleanConstant)
    {
      if (booleanConstant.Value)
      {
        Write("True");
      }
      else
      {
        Write("False");
      }

      return booleanConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitDecimalConstant(DecimalConstant decimalConstant)
    {
      // The invariant culture makes the decimal separator always a dot.
      Write(decimalConstant.Value.ToString(CultureInfo.InvariantCulture));
      return decimalConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitGuidConstant(GuidConstant guidConstant)
    {
      // The Guid is written in braces using its default hyphenated format.
      Write("{");
      Write(guidConstant.Value.ToString());
      Write("}");
      return guidConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitStringConstant(StringConstant stringConstant)
    {
      // The escaped text is written inside double quotes, with double and single quotes in the
      // value preceded by a backslash.
      string str = stringConstant.Value.Replace("\\\"", "\\").Replace("\"", "\\\"").Replace("'", "\\'");
      Write(string.Format("\"{0}\"", str));
      return stringConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitDateConstant(DateConstant dateConstant)
    {
      // Writes the date part only, between # signs, padding the year to four digits and the month
      // and day to two.
      Write(string.Format("#{0:0000}-{1:00}-{2:00}#", dateConstant.Value.Year, dateConstant.Value.Month, dateConstant.Value.Day));
      return dateConstant;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitDateTimeConstant(DateTimeConstant dateTimeConstant)
    {
      var dateTime = dateTimeConstant.Value;
      // Writes date and time between # signs; hours, minutes and seconds are padded to two digits.
      Write(string.Format("#{0}-{1}-{2} {3:00}:{4:00}:{5:00}#", dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second));
      return dateTimeConstant;
    }

    /// <summary>
    /// Chooses the prefix in order: the node's own alias, the innermost query's alias, or Current
    /// when no query is being written. Example: segments Customer and Name inside a query aliased O
    /// give O.Customer.Name.
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitMemberAccess(MemberAccess memberAccess)
    {
      if (memberAccess.Alias != null)
      {
        Write(memberAccess.Alias);
      }
      else if (!this.aliasStack.IsEmpty())
      {
        Write(this.aliasStack.Peek());
      }
      else
      {
        Write("Current");
      }

      foreach (var segment in memberAccess.Segments)
      {
        Write(".");
        Write(segment);
      }

      return memberAccess;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitParameter(Parameter parameter)
    {
      Write(string.Format("@{0}", parameter.Name));
      return parameter;
    }

    /// <summary>
    /// Writes the elements comma-separated inside parentheses; an empty set gives ().
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.Set VisitExplicitSet(ExplicitSet explicitSet)
    {
      Write("(");
      if (explicitSet.Elements.Count > 0)
      {
        var elements = explicitSet.Elements;
        for (int i = 0; i < elements.Count; i++)
        {
          elements[i].Accept(this);
          if (i < elements.Count - 1)
          {
            Write(", ");
          }
        }
      }

      Write(")");

      return explicitSet;
    }

    /// <summary>
    /// Writes Set('SetName'), adding , 'PropertyName' inside the parentheses when a property name
    /// is given.
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.Set VisitNamedSetReference(NamedSetReference namedSetReference)
    {
      Write("Set(");
      Write("'");
      Write(namedSetReference.SetName);
      Write("'");

      if (namedSetReference.PropertyName != null)
      {
        Write(", ");
        Write("'");
        Write(namedSetReference.PropertyName);
        Write("'");
      }

      Write(")");
      return namedSetReference;
    }

    /// <summary>
    /// A back reference without its own alias is taken from the enclosing query: ElementAt(1) skips
    /// the current query's alias on top of the stack. With only one alias on the stack no prefix is
    /// written and the segments start with a dot.
    /// </summary>
    public override DaldaVia.Data.QueryLanguage.Syntax.QuerySource VisitBackReferenceSource(BackReferenceSource backReferenceSource)
    {

      if (backReferenceSource.MemberAccess.Alias == null)
      {
        if (this.aliasStack.Count > 1)
        {
          Write(this.aliasStack.ElementAt(1));
        }
      }
      else
      {
        Write(backReferenceSource.MemberAccess.Alias);
      }

      foreach (var segment in backReferenceSource.MemberAccess.Segments)
      {
        Write("." + segment);
      }

      return backReferenceSource;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.Expression VisitHasChangedFunction(HasChangedFunction hasChangedFunction)
    {
      // Writes HasChanged( then the raw alias and the three visited expressions, comma-separated.
      Write("HasChanged(");
      Write(hasChangedFunction.Alias);
      Write(", ");
      hasChangedFunction.LastSentAnchor.Accept(this);
      Write(", ");
      hasChangedFunction.CurrentVersion.Accept(this);
      Write(", ");
      hasChangedFunction.ReplicaId.Accept(this);
      Write(")");
      return hasChangedFunction;
    }

    public override DaldaVia.Data.QueryLanguage.Syntax.QuerySource VisitDeadOfSource(DeadOfSource deadOfSource)
    {
      // Writes the entity name raw inside DeadOf(), e.g. DeadOf(Order).
      Write(string.Format("DeadOf({0})", deadOfSource.EntityName));
      return deadOfSource;
    }

    /// <summary>
    /// The single place where output is produced; all pieces are appended in visiting order, so the
    /// order of Visit calls fixes the text layout.
    /// </summary>
    private void Write(string text)
    {
      this.result.Append(text);
    }
  }
}
