/*
 * Lets the ANTLR parser build typed syntax nodes and fill in their fields while the tree is
 * assembled. Create turns each token into the node class for its type. AddChild runs as the parser
 * attaches a child: it copies values into fields of the child or the parent, then the base adaptor
 * links the two. AddChild reads a child's own children, so that subtree must be complete when the
 * child is attached. ErrorNode turns a recognition error into an exception instead of an error
 * node, so a syntax error ends the parse.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
  /// <summary>
  /// Overrides the Create() method and returns a AstStatement object
  /// instead a CommonTree object.
  /// </summary>
  internal class QueryLanguageTreeAdaptor : CommonTreeAdaptor
  {
    public QueryLanguageTreeAdaptor()
      : base()
    {
    }

    /// <summary>
    /// A null payload, as for a nil root, gets a plain common tree node, and so does any token type
    /// not listed here.
    /// </summary>
    public override object Create(IToken payload)
    {
      if (payload != null)
      {
        switch (payload.Type)
        {
          case QueryLanguageLexer.STATEMENT:
            return new AstStatement(payload);
          case QueryLanguageLexer.FROM:
            return new AstFrom(payload);
          case QueryLanguageLexer.SELECT:
            return new AstSelect(payload);
          case QueryLanguageLexer.WHERE:
            return new AstWhere(payload);
          case QueryLanguageLexer.MEMBER_ACCESS:
            return new AstMemberAccess(payload);
          case QueryLanguageLexer.ENVIRONMENT_ACCESS:
            return new AstEnvironmentAccess(payload);

          // All literal kinds share one factory method of AstLiteral, while the null literal has
          // its own node type.
          case QueryLanguageLexer.INTEGER_LITERAL:
          case QueryLanguageLexer.REAL_LITERAL:
          case QueryLanguageLexer.STRING_LITERAL:
          case QueryLanguageLexer.BOOLEAN_LITERAL:
          case QueryLanguageLexer.DATETIME_LITERAL:
          case QueryLanguageLexer.DATETIMEOFFSET_LITERAL:
          case QueryLanguageLexer.BINARY_LITERAL:
            return AstLiteral.CreateAstLiteral(payload);
          case QueryLanguageLexer.NULL_LITERAL:
            return new AstNullLiteral(payload);

          case QueryLanguageLexer.MEMBER_DECLARATOR:
            return new AstMemberDeclarator(payload);
          case QueryLanguageLexer.FUNCTION_CALL:
            return new AstFunction(payload);
          case QueryLanguageLexer.ADD:
          case QueryLanguageLexer.SUBTRACT:
          case QueryLanguageLexer.MULTIPLY:
          case QueryLanguageLexer.DIVIDE:
          case QueryLanguageLexer.MODULO:
            return new AstBinaryOperator(payload);
          case QueryLanguageLexer.EQUAL_TO:
          case QueryLanguageLexer.GREATER_THAN:
          case QueryLanguageLexer.GREATER_THAN_OR_EQUAL:
          case QueryLanguageLexer.LESS_THAN:
          case QueryLanguageLexer.LESS_THAN_OR_EQUAL:
          case QueryLanguageLexer.NOT_EQUAL_TO:
          case QueryLanguageLexer.UNEQUAL:
          // ASSIGN is also built as a relational operator; BuildAstSelect later marks the operator
          // as an assignment when it heads a select member.
          case QueryLanguageLexer.ASSIGN:
            return new AstRelationalOperator(payload);
          case QueryLanguageLexer.NOT_IN:
          case QueryLanguageLexer.IN:
            return new AstInOperator(payload);
          case QueryLanguageLexer.AND:
          case QueryLanguageLexer.OR:
            return new AstLogicalOperator(payload);
          case QueryLanguageLexer.PARAMETER:
            return new AstParameter(payload);
          case QueryLanguageLexer.AGGREGATE_FUNCTION:
            return new AstAggregateFunction(payload);
          case QueryLanguageLexer.ORDERBY:
            return new AstOrderBy(payload);
          case QueryLanguageLexer.HAS_CHANGED_FUNCTION:
            return new AstHasChangedFunction(payload);
          case QueryLanguageLexer.ORDERBY_EXPR:
            return new AstOrderByExpression(payload);
          case QueryLanguageLexer.SKIP:
            return new AstSkip(payload);
          case QueryLanguageLexer.TAKE:
            return new AstTake(payload);
          case QueryLanguageLexer.SET:
            return new AstSet(payload);
          case QueryLanguageLexer.RELATION_INLINE_WHERE:
            return new AstIncludeConditional(payload);
          case QueryLanguageLexer.IDENTIFIER:
            return new AstIdentifier(payload);
          default:
            return new DaldaViaCommonTree(payload);
        }
      }
      return new DaldaViaCommonTree(payload);
    }


    /// <summary>
    /// Runs for every attached child. The typed checks below are independent of each other, so one
    /// call can apply several of them. base.AddChild always links the child at the end, even when
    /// the child is not a common tree node.
    /// </summary>
    public override void AddChild(object t, object child)
    {
      var ccp = child as DaldaViaCommonTree;
      if (ccp != null)
      {
        var asrtOp = ccp as AstEnvironmentAccess;
        if (asrtOp != null)
        {
          // The first child is taken as the member access; if it has any other type, the field
          // becomes null.
          asrtOp.MemberAccess = (ccp.Children[0] as AstMemberAccess);
        }

        var set = ccp as AstSet;
        if (set != null)
        {
          // The first child's text becomes the name, and an optional second child's text becomes
          // the column.
          set.Name = (ccp.Children[0] as DaldaViaCommonTree).Text;
          if (ccp.Children.Count > 1)
            set.Column = (ccp.Children[1] as DaldaViaCommonTree).Text;
        }


        var inOp = ccp as AstInOperator;
        if (inOp != null)
        {
          // One node class serves both IN and NOT IN, and this flag tells them apart.
          inOp.Negated = (inOp.Type == QueryLanguageLexer.NOT_IN);
        }

        AstStatement ast = t as AstStatement;

        var aggrFct = child as AstAggregateFunction;
        if (aggrFct != null)
        {
          // Child 0 names the function, and child 1, when present, is the aggregated expression.
          if (aggrFct.Children != null && aggrFct.Children.Count > 1)
          {
            aggrFct.Expression = aggrFct.Children[1] as DaldaViaCommonTree;
          }
          var aggrFctType = aggrFct.Children[0] as DaldaViaCommonTree;
          if (aggrFctType != null)
            switch (aggrFctType.Text)
            {
              case "Sum": aggrFct.AggregateFunctionType = AggregateFunction.Sum; break;
              case "Min": aggrFct.AggregateFunctionType = AggregateFunction.Min; break;
              case "Max": aggrFct.AggregateFunctionType = AggregateFunction.Max; break;
              case "Avg": aggrFct.AggregateFunctionType = AggregateFunction.Average; break;
              case "Count": aggrFct.AggregateFunctionType = AggregateFunction.Count; break;
              case "CountDistinct": aggrFct.AggregateFunctionType = AggregateFunction.CountDistinct; break;
            }
        }
        // When the parent is a statement, each clause child is stored in its own property; other
        // child types are only linked.
        if (ast != null)
          switch (ccp.Type)
          {
            case QueryLanguageLexer.FROM:
              {
                AstFrom from = child as AstFrom;
                if (from != null)
                {
                  ast.FromClause = from;
                }
              }
              break;
            case QueryLanguageLexer.WHERE:
              {
                AstWhere where = child as AstWhere;
                if (where != null)
                {
                  ast.WhereClause = where;
                }
              }
              break;
            case QueryLanguageLexer.SELECT:
              {
                AstSelect select = child as AstSelect;

                if (select != null)
                {
                  ast.SelectClause = select;

                  // A TOP node among the select's children sets the top flag and takes the count
                  // from the text of its own first child, e.g. text 10 gives TopCount 10. The last
                  // child is then removed, on the assumption that it is the TOP node, so it no
                  // longer sits among the select's children.
                  var topClause = select.Children.FirstOrDefault(c => c.Type == QueryLanguageLexer.TOP) as DaldaViaCommonTree;
                  if (topClause != null)
                  {
                    select.HasTopClause = true;
                    select.TopCount = Convert.ToInt32(topClause.Children[0].Text);
                    select.DeleteChild(select.Children.Count - 1);
                  }
                }
              }
              break;
            case QueryLanguageLexer.ORDERBY:
              ast.OrderByClause = BuildOrderByClause((DaldaViaCommonTree)child);
              break;
            case QueryLanguageLexer.SKIP:
              {
                AstSkip skip = child as AstSkip;
                // The count comes from the first child's text through Convert.ToInt32, which
                // throws for text that is not an integer; TAKE below works the same way.
                skip.NumberOfElementsToSkip = Convert.ToInt32(skip.Children.First().Text);
                ast.SkipClause = skip;
              }
              break;
            case QueryLanguageLexer.TAKE:
              {
                AstTake take = child as AstTake;
                take.NumberOfElementsToTake = Convert.ToInt32(take.Children.First().Text);
                ast.TakeClause = take;
              }
              break;
            default:
              break;
          }
        // When the parent is a from clause, the child's token type tells which part of the source
        // it describes.
        var from2 = t as AstFrom;
        if (from2 != null)
          switch (ccp.Type)
          {
            case QueryLanguageLexer.IDENTIFIER:
              from2.Alias = (ccp).Text;
              break;
            case QueryLanguageLexer.NESTED_QUERY_FILTER:
              // A nested query filter child only sets IsDeadQuery on the from clause.
              from2.IsDeadQuery = true;
              break;
            case QueryLanguageLexer.RELATION_IDENTIFIER:
              {
                // The first child is the source entity. Every later child is an include: ALL, an
                // inline conditional include or a relation path. Processing stops at the first
                // error node.
                from2.SourceEntityName = ((DaldaViaCommonTree)ccp.Children[0]).Text;
                if (ccp.Children.Count > 1)
                {
                  for (int pos = 1; pos < ccp.Children.Count; pos++)
                  {
                    if (ccp.Children[pos] is CommonErrorNode)
                      break;
                    var includeExpr = (CommonTree)ccp.Children[pos];
                    if (includeExpr.Type == QueryLanguageLexer.ALL)
                      from2.IncludeAll = true;
                    else if (includeExpr.Type == QueryLanguageLexer.RELATION_INLINE_WHERE)
                    {
                      var conditionalExpr = includeExpr as AstIncludeConditional;
                      // The conditional include's children are, in order, the alias, the
                      // backreference name, the condition and an optional join type.
                      conditionalExpr.Alias = includeExpr.Children[0].Text;
                      conditionalExpr.BackreferenceName = includeExpr.Children[1].Text;
                      conditionalExpr.Condition = includeExpr.Children[2] as DaldaViaCommonTree;
                      if (includeExpr.Children.Count > 3)
                        conditionalExpr.JoinType = includeExpr.Children[3].Text;
                      from2.BackreferenceIncludes.Add(conditionalExpr);
                    }
                    else
                    {
                      //evaluate children of relation path
                      foreach (CommonTree element in includeExpr.Children)
                      {
                        if (element is CommonErrorNode)
                          break;
                        // Each element's text is added with its surrounding double quotes trimmed.
                        from2.Includes.Add(element.Text.Trim('"'));
                      }
                    }
                  }
                }
                break;
              }
            case QueryLanguageLexer.RELATION_PARAMETER:
              {
                // The children after the entity name are correlations, also added with double
                // quotes trimmed.
                from2.SourceEntityName = ((DaldaViaCommonTree)ccp.Children[0]).Text;
                if (ccp.Children.Count > 1)
                {
                  //evaluate children of relation path
                  for (int pos = 1; pos < ccp.Children.Count; pos++)
                    from2.Correlations.Add(((DaldaViaCommonTree)(ccp.Children[pos])).Text.Trim('"'));
                }
                break;
              }
            case QueryLanguageLexer.ENTITY_IDENTIFIER:
            case QueryLanguageLexer.ENTITY_NAME:
              from2.SourceEntityName = (ccp).Text;
              break;
            default:
              break;
          }
        var select2 = t as AstSelect;
        if (select2 != null)
        {
          // Every child attached to a select goes through BuildAstSelect. For a where parent, only
          // the first child becomes the search condition, and later children are not stored.
          BuildAstSelect(ccp, select2);
        }
        else
        {
          var where2 = t as AstWhere;
          if (where2 != null && where2.SearchCondition == null)
            where2.SearchCondition = ccp;
        }
      }
      base.AddChild(t, child);
    }
    

    // throws AntlrSyntaxException
    public override object ErrorNode(ITokenStream input, IToken start, IToken stop, RecognitionException e)
    {
      // Builds the exception from the recognition error's message, the input text, the line and
      // index, the rule invocation stack taken from the error's stack trace, and the offending
      // token's text.
      throw new AntlrSyntaxException(e.Message, e, input.ToString(), e.Line, e.Index, "TODO: override getErrorMessage to generate user-friendly error messages", QueryLanguageLexer.GetRuleInvocationStack(new System.Diagnostics.StackTrace(e)), e.Token.Text);
    }

    /// <summary>
    /// Sorts one select child into the AstSelect fields. The first test checks the child count, not
    /// the type, so any child with two or more children is read as a select list: child 0 is an
    /// optional NEW identifier and every later child must be a member declarator. Each time that
    /// branch runs, SelectList is replaced with a new list.
    /// </summary>
    private static void BuildAstSelect(DaldaViaCommonTree commonTreeChild, AstSelect select)
    {
      if (commonTreeChild.Children != null && commonTreeChild.Children.Count > 1)
      {
        var children = commonTreeChild.Children;
        select.SelectList = new List<AstMemberDeclarator>();
        if (((DaldaViaCommonTree)children[0]).Type == QueryLanguageLexer.NEW)
        {
          if (((DaldaViaCommonTree)children[0]).Type == QueryLanguageLexer.NEW
              && !string.IsNullOrEmpty(((DaldaViaCommonTree)children[0]).Text))
            select.Identifier = (DaldaViaCommonTree)children[0];
        }

        for (int i = 1; i < children.Count; i++)
        {
          var memberDeclarator = children[i] as AstMemberDeclarator;
          var relOp = memberDeclarator.Children[0] as AstRelationalOperator;
          if (relOp != null)
          {
            // Any relational operator at the root of a member, including one built from ASSIGN, is
            // marked as an assignment.
            relOp.IsAssignmentOperator = true;
          }
          select.SelectList.Add(memberDeclarator);
        }
        if (select.SelectList != null)
        {
          select.VariableSelectList = true;
        }
        else
        {
          select.VariableSelectList = false;

        }
      }
      else if (commonTreeChild.Type == QueryLanguageLexer.NEW)
      {
        // A NEW node becomes the identifier only when its text is not empty.
        if (commonTreeChild.Type == QueryLanguageLexer.NEW
            && !string.IsNullOrEmpty(commonTreeChild.Text))
          select.Identifier = commonTreeChild as DaldaViaCommonTree;
      }
      else if (commonTreeChild.Type == QueryLanguageLexer.MEMBER_DECLARATOR)
      {
        // A single member declarator is appended, and the list is created on first use.
        if (select.SelectList == null)
          select.SelectList = new List<AstMemberDeclarator>();
        var memberDeclarator = commonTreeChild as AstMemberDeclarator;
        select.SelectList.Add(memberDeclarator);
      }
      else if (commonTreeChild.Type == QueryLanguageLexer.IDENTIFIER)
      {
        select.Identifier = commonTreeChild;
      }
      else if (commonTreeChild.Type == QueryLanguageLexer.HINTS)
      {
        foreach (DaldaViaCommonTree childNode in commonTreeChild.Children)
        {
          // Only the VersionInfoOnly hint is recognised; other hint texts are ignored.
          if (childNode.Text == "VersionInfoOnly")
          {
            select.ReadVersionInfoOnly = true;
          }
        }
      }
    }

    /// <summary>
    /// Builds the sort list from the children of an AstOrderBy. For each entry, child 0 is the sort
    /// expression. Child 1, if present, must name a SortOrder member exactly, because Enum.Parse is
    /// case-sensitive here and throws otherwise; without child 1 the order is Ascending. A child of
    /// any other type returns null.
    /// </summary>
    private static AstOrderBy BuildOrderByClause(DaldaViaCommonTree child)
    {
      var orderByClause = child as AstOrderBy;
      if (orderByClause != null)
      {
        foreach (DaldaViaCommonTree expressionChild in orderByClause.Children)
        {
          orderByClause.OrderByList.Add(new AstOrderByExpression()
          {
            SortExpression = expressionChild.Children[0] as DaldaViaCommonTree,
            SortOrder = (expressionChild.Children.Count > 1
                ? (SortOrder)Enum.Parse(typeof(SortOrder), ((DaldaViaCommonTree)expressionChild.Children[1]).Text)
                : SortOrder.Ascending)
          });
        }
      }
      return orderByClause;
    }
  }
}
