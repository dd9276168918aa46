using System;
using System.Linq;
using Antlr.Runtime;

namespace DaldaVia.Data.QueryLanguage.Syntax
{
  /// <summary>
  /// Represents helper methods for the creation of some specific AST parts.
  /// </summary> 
  public static class TCQLExpression
  {
    public static readonly QueryOptions VersionInfoOnly = new QueryOptions(versionInfoOnly: true);

    // Property and naming expressions:

    /// <summary>
    /// Returns an standalone AST representation for the "*" include all relations notation.
    /// </summary>
    public static EntitySourceIncludeRelation IncludeAll
    {
      get
      {
        return EntitySourceIncludeRelation.IncludeAll;
      }
    }

    /// <summary>
    /// Returns a AST representation for a NULL value.
    /// </summary>
    public static NullConstant Null
    {
      get
      {
        return NullConstant.Null;
      }
    }

    // Core expressions:

    /// <summary>
    ///     From &lt;entity-name&gt;
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(string entityName)
    {
      // The alias is null, so the printer derives it from the first letter of the entity name.
      return Query(null, new EntitySource(entityName), null, null, new SelectAlias(null), null);
    }

    /// <summary>
    ///     From &lt;entity-name&gt;
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(QuerySource source)
    {
      return Query(null, source, null, null, SelectAlias(), null);
    }

    /// <summary>
    ///     From &lt;entity-name&gt;
    ///     Where &lt;condition&gt;
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(string entityName, Expression whereCondition)
    {
      return Query(null, new EntitySource(entityName), whereCondition, null, new SelectAlias(), null);
    }

    /// <summary>
    ///     From &lt;filter&gt;
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(QuerySource source, Select select)
    {
      return Query(null, source, null, null, select, null);
    }

    /// <summary>
    ///     From &lt;entity-name&gt; [In &lt;alias-name&gt;]
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(string alias, QuerySource source, Select select)
    {
      return Query(alias, source, null, null, select, null);
    }

    /// <summary>
    ///     From &lt;entity-name&gt;
    ///     Where &lt;condition&gt;
    ///     Select &lt;alias-name&gt;
    /// </summary>
    public static Query Query(QuerySource source, Expression where, Select select)
    {
      return Query(null, source, where, null, select, null);
    }

    /// <summary>
    ///     [InName(&lt;alias-name&gt;)]
    ///     From &lt;entity-name&gt;
    ///     Where &lt;condition&gt;
    ///     Order By &lt;expression&gt;...
    /// </summary>
    public static Query Query(string aliasName, QuerySource source, Expression where, OrderBy orderBy, Select select, QueryOptions options = null)
    {
      return new Query(aliasName, source, where, orderBy, select, options);
    }

    /// <summary>
    ///     [InName(&lt;alias-name&gt;)]
    ///     From &lt;entity-name&gt;
    ///     Where &lt;condition&gt;
    ///     Order By &lt;expression&gt;...
    ///     Skip &lt;number&gt; Take &lt;number&gt;
    /// </summary>
    public static Query Query(string aliasName, QuerySource source, Expression where, OrderBy orderBy, SkipAndTake skipAndTake, Select select, QueryOptions options = null)
    {
      return new Query(aliasName, source, where, orderBy, skipAndTake, select, options);
    }

    /// <summary>
    ///     &lt;table-name&gt;
    /// </summary>
    public static EntitySource From(string entityName, params EntitySourceInclude[] includes)
    {
      return new EntitySource(entityName, includes);
    }

    /// <summary>
    ///     &lt;back-reference-name&gt;
    /// </summary>
    public static BackReferenceSource FromBackReference(string backReferenceName, string alias = null)
    {
      return FromBackReference(new[] { backReferenceName }, alias);
    }

    /// <summary>
    ///     &lt;back-reference-name&gt;
    /// </summary>
    public static BackReferenceSource FromBackReference(string[] backReferencePath, string alias = null)
    {
      return new BackReferenceSource(new MemberAccess(backReferencePath, alias));
    }

    /// <summary>
    ///     DeadOf(&lt;table-name&gt;)
    /// </summary>
    public static DeadOfSource FromDeadOf(string entityName)
    {
      return new DeadOfSource(entityName);
    }

    /// <summary>
    ///     .Include("&lt;relation-name&gt;")
    /// </summary>
    public static EntitySourceIncludeRelation IncludeRelation(string relationName)
    {
      return new EntitySourceIncludeRelation(relationName);
    }

    /// <summary>
    ///     .Include(&lt;backreference&gt;, &lt;condition&gt;)
    /// </summary>
    public static EntitySourceIncludeConditional IncludeConditional(string backReferenceName, Expression condition, string backReferenceAliasName = null)
    {
      return new EntitySourceIncludeConditional(backReferenceAliasName, backReferenceName, condition);
    }

    /// <summary>
    ///     From &lt;entity-name&gt;
    ///     Select &lt;select&gt;
    /// </summary>
    public static Query Query(string entityName, Select select)
    {
      return Query(null, new EntitySource(entityName), null, null, select, null);
    }

    /// <summary>The select clause only contains the most limited member declaration.
    ///     Select New With {.&lt;member&gt; = &lt;expression&gt;, .&lt;member&gt; = &lt;expression&gt;}
    /// </summary>
    /// <param name="members">The members declarations of the resulting data set.</param>
    /// <returns>The filter for the select with declarations.</returns>
    public static SelectNewWith SelectNewWith(params MemberDeclaration[] members)
    {
      // No entity name and no top limit. -1 comes from the constructor defaults.
      return new SelectNewWith(members: members);
    }

    /// <summary>
    ///     Select New &lt;type&gt; With {.&lt;member&gt; = &lt;expression&gt;, .&lt;member&gt; = &lt;expression&gt;}
    /// </summary>
    public static SelectNewWith SelectNewWith(string type, params MemberDeclaration[] members)
    {
      return new SelectNewWith(members: members, entityName: type, topCount: -1);
    }

    /// <summary>
    ///     Select [Top(&lt;number&gt;) ]New With {.&lt;member&gt; = &lt;expression&gt;, .&lt;member&gt; = &lt;expression&gt;}
    /// </summary>
    public static SelectNewWith SelectNewWith(int top, params MemberDeclaration[] members)
    {
      return new SelectNewWith(members: members, entityName: null, topCount: top);
    }

    /// <summary>
    ///     Select [Top(&lt;number&gt;) ][&lt;aliasName&gt;]
    /// </summary>
    /// <param name="aliasName">Optional alias name.</param>
    /// <param name="top">Optional top count.</param>
    /// <returns>The filter for the select with declarations.</returns>
    public static SelectAlias SelectAlias(string aliasName = null, int top = -1)
    {
      return new SelectAlias(aliasName, top);
    }

    /// <summary>
    ///     .&lt;member-name&gt; = &lt;member-expression&gt;
    /// </summary>
    public static MemberDeclarationNamedExpression Member(string name, Expression expression)
    {
      return new MemberDeclarationNamedExpression(name, expression);
    }

    /// <summary>
    ///     .&lt;member-name&gt; = &lt;member-identifier&gt;
    ///     Plain usage:
    ///     Select .MyMemberName = MyMemberName
    /// </summary>
    public static MemberDeclarationNamedIdentifier Member(string name, string identifier)
    {
      return new MemberDeclarationNamedIdentifier(name, identifier);
    }

    // Method expressions:

    /// <summary>
    /// Creates a Sum aggregation.
    /// </summary>
    /// <param name="expression">A expression which defines what should be sumend.</param>
    public static AggregationFunctionCall Sum(Expression expression)
    {
      return Aggregate(AggregationFunctionCallType.Sum, expression);
    }

    /// <summary>
    /// Creates a average aggregation.
    /// </summary>
    /// <param name="expression">A expression which defines what should be averaged.</param>
    public static AggregationFunctionCall Average(Expression expression)
    {
      return Aggregate(AggregationFunctionCallType.Avg, expression);
    }

    /// <summary>
    /// Creates a Min aggregation.
    /// </summary>
    /// <param name="property">A expression which defines what should be Mined.</param>
    public static AggregationFunctionCall Min(Expression property)
    {
      return Aggregate(AggregationFunctionCallType.Min, property);
    }

    /// <summary>
    /// Creates a Max aggregation.
    /// </summary>
    /// <param name="expression">A expression which defines what should be Maxed.</param>
    public static AggregationFunctionCall Max(Expression expression)
    {
      return Aggregate(AggregationFunctionCallType.Max, expression);
    }

    /// <summary>
    /// Creates a CountDistinct aggregation.
    /// </summary>
    /// <param name="expression">A expression which defines what should be counted.</param>
    public static AggregationFunctionCall CountDistinct(Expression expression)
    {
      return Aggregate(AggregationFunctionCallType.CountDistinct, expression);
    }

    /// <summary>
    /// Creates a Count aggregation.
    /// </summary>
    public static AggregationFunctionCall Count()
    {
      return new AggregationFunctionCall(AggregationFunctionCallType.Count, null);
    }

    /// <summary>
    /// Crates a aggregation call with the given aggregation method and expression.
    /// </summary>
    /// <param name="aggregation">The type of the aggregation call.</param>
    /// <param name="expression">A expression which defines what should be aggregated.</param>
    public static AggregationFunctionCall Aggregate(AggregationFunctionCallType aggregation, Expression expression)
    {
      return new AggregationFunctionCall(aggregation, expression);
    }

    // Expression expressions:

    /// <summary>
    ///     (left operand &lt;binary-operator&gt; right operand)
    /// </summary>
    public static BinaryExpression MakeBinary(BinaryOperator op, Expression leftHand, Expression rightHand)
    {
      return new BinaryExpression(leftHand, op, rightHand);
    }

    /// <summary>
    ///     .&lt;member-expression&gt;
    /// </summary>
    public static MemberAccess Property(string property)
    {
      return new MemberAccess(new[] { property });
    }

    /// <summary>
    ///     .&lt;member-expression&gt;...
    /// </summary>
    public static MemberAccess Property(params string[] propertyPath)
    {
      return new MemberAccess(propertyPath);
    }

    /// <summary>
    ///     @&lt;parameter-name&gt;
    /// </summary>
    public static Parameter Parameter(string parameterName)
    {
      return new Parameter(parameterName);
    }

    /// <summary>
    ///     True | False
    /// </summary>
    public static BooleanConstant Constant(bool value)
    {
      // Shared instances are returned, so a new node is never allocated for true or false.
      return value ? BooleanConstant.True : BooleanConstant.False;
    }

    /// <summary>
    ///     "&lt;string&gt;"
    /// </summary>
    public static StringConstant Constant(string stringValue)
    {
      // This repeats the StringConstant null check, so the exception names this method's
      // parameter.
      if (stringValue == null)
      {
        throw new ArgumentNullException("stringValue");
      }

      return new StringConstant(stringValue);
    }

    /// <summary>
    ///     &lt;numeric-value&gt;
    /// </summary>
    public static DecimalConstant Constant(decimal numericValue)
    {
      return new DecimalConstant(numericValue);
    }

    /// <summary>
    ///     {&lt;guid-value&gt;}
    /// </summary>
    public static GuidConstant Constant(Guid guid)
    {
      return new GuidConstant(guid);
    }

    /// <summary>
    ///     #yyyy-MM-dd#
    /// </summary>
    public static DateConstant DateConstant(DateTime date)
    {
      return new DateConstant(date);
    }

    /// <summary>
    ///     #yyyy-MM-dd hh:mm:ss#
    /// </summary>
    public static DateTimeConstant DateTimeConstant(DateTime dateTime)
    {
      return new DateTimeConstant(dateTime);
    }

    /// <summary>
    ///     :&lt;function-name&gt;[(&lt;expression&gt;...)]
    /// </summary>
    public static FunctionCall FunctionCall(string functionName, params Expression[] parameters)
    {
      return new FunctionCall(functionName, parameters);
    }

    /// <summary>
    ///     (&lt;entity-name.property&gt;...)
    /// </summary>
    public static ExplicitSet Set(params Expression[] elementExpressions)
    {
      return new ExplicitSet(elementExpressions);
    }

    /// <summary>
    ///     Set("&lt;set-name&gt;")
    /// </summary>
    public static NamedSetReference Set(string setName, string propertyName = null)
    {
      return new NamedSetReference(setName, propertyName);
    }

    /// <summary>
    ///     Forward this member without renaming to the select expression.
    /// </summary>
    public static MemberDeclarationForwarded Member(MemberAccess memberAccess)
    {
      return new MemberDeclarationForwarded(memberAccess);
    }

    /// <summary>
    ///     Order By &lt;expression&gt; [Asc | Desc]...
    /// </summary>
    public static OrderBy OrderBy(OrderByExpression firstExpression, params OrderByExpression[] additionalOrderBys)
    {
      // The first expression is a separate parameter, so at least one sort expression is always
      // required here.
      return new OrderBy(new[] { firstExpression }.Concat(additionalOrderBys));
    }

    public static OrderByExpression OrderBy(Expression sortExpression, SortDirection sortOrder)
    {
      return new OrderByExpression(sortExpression, sortOrder);
    }

    public static SkipAndTake SkipAndTake(int skip, int take)
    {
      return new SkipAndTake(skip, take);
    }

    public static Query ParseQuery(string query)
    {
      var stream = new CommonTokenStream(new QueryLanguageLexer(new ANTLRStringStream(query)));
      var parser = new QueryLanguageParser(stream) { TreeAdaptor = new QueryLanguageTreeAdaptor() };
      var statement = parser.Statement();
      // The result of "as" is null if the root is not an AstStatement. How null is handled is left
      // to ConvertQuery.
      return SemanticToSyntaxAST.ConvertQuery(statement.Tree as AstStatement);
    }

    public static Expression ParseExpression(string expression)
    {
      var stream = new CommonTokenStream(new QueryLanguageLexer(new ANTLRStringStream(expression)));
      var parser = new QueryLanguageParser(stream) { TreeAdaptor = new QueryLanguageTreeAdaptor() };
      // StandAloneExpression parses just one expression, not a full statement, so the same lexer
      // and parser work for fragments such as where conditions.
      var expressionTree = parser.StandAloneExpression();
      return SemanticToSyntaxAST.ConvertExpression(expressionTree.Tree as DaldaViaCommonTree);
    }
  }
}
