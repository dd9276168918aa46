/*
 * Converts a parsed query tree into Syntax objects by recursion, mostly through TCQLExpression
 * factory calls. ConvertQuery chooses the source form from the FROM clause and passes the WHERE,
 * ORDER BY and SELECT clauses to their own converters. ConvertExpression dispatches on node type
 * and recurses into operands, calling back into ConvertQuery for nested statements.
 * ConvertLogicalOperation maps operator tokens and ConvertLiteral maps leaf constants. All methods
 * are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage.Syntax;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Converts between AST created by the parser and the QueryLanguage.Syntax types
    /// </summary>
    public class SemanticToSyntaxAST
    {
        #region Internal Methods
        /// <summary>
        /// Only one source form is built. A dead-of query takes priority over the subquery check,
        /// and only the plain entity form carries includes.
        /// </summary>
        internal static Syntax.Query ConvertQuery(AstStatement query)
        {
            string alias = query.FromClause.Alias;

            // From
            QuerySource querySource = null;
            if (query.FromClause.IsDeadQuery)
            {
                querySource = TCQLExpression.FromDeadOf(query.FromClause.SourceEntityName);
            }
            else if (query.IsSubquery)
            {
                // A subquery is tied to its outer query through the FROM clause correlations
                // instead of includes.
                querySource = TCQLExpression.FromBackReference(query.FromClause.Correlations.ToArray(),
                                                               query.FromClause.SourceEntityName);
            }
            else
            {
                List<EntitySourceInclude> includes = new List<EntitySourceInclude>();
                // The include order follows these steps: the include-all marker, then the named
                // relations, then the conditional back-reference includes with their conditions
                // converted as expressions.
                if (query.FromClause.IncludeAll) includes.Add(EntitySourceIncludeRelation.IncludeAll);
                foreach (string relation in query.FromClause.Includes)
                {
                    includes.Add(TCQLExpression.IncludeRelation(relation));
                }
                foreach (AstIncludeConditional include in query.FromClause.BackreferenceIncludes)
                {
                    includes.Add(TCQLExpression.IncludeConditional(include.BackreferenceName, ConvertExpression(include.Condition), include.Alias));
                }
                querySource = TCQLExpression.From(query.FromClause.SourceEntityName, includes.ToArray());
            }

            // Options stay null unless a select clause is present and asks for version info only.
            QueryOptions options = null;
            if ((query.SelectClause != null) && query.SelectClause.ReadVersionInfoOnly)
            {
                options = TCQLExpression.VersionInfoOnly;
            }
            return new Syntax.Query(alias, querySource, ConvertWhere(query.WhereClause), ConvertOrderBy(query.OrderByClause), ConvertSelect(query.SelectClause), options);
        }

        internal static Syntax.Expression ConvertWhere(AstWhere whereClause)
        {
            // A missing WHERE clause yields null, which is passed to the Query constructor
            // unchanged.
            if (whereClause == null)
                return null;
            return ConvertExpression(whereClause.SearchCondition);
        }

        internal static Syntax.OrderBy ConvertOrderBy(AstOrderBy orderBy)
        {
            if (orderBy != null)
            {
                // Sort keys keep their source order, and each key expression is paired with its
                // mapped direction.
                List<OrderByExpression> orderByExpressions = new List<OrderByExpression>();
                foreach (AstOrderByExpression astOrderByExpression in orderBy.OrderByList)
                {
                    orderByExpressions.Add(TCQLExpression.OrderBy(ConvertExpression(astOrderByExpression.SortExpression),
                                                                  ConvertSortDirection(astOrderByExpression.SortOrder)));
                }
                return new OrderBy(orderByExpressions);
            }
            else
            {
                // A missing ORDER BY clause yields null.
                return null;
            }
        }

        internal static Syntax.SortDirection ConvertSortDirection(SortOrder sortOrder)
        {
            switch (sortOrder)
            {
                case SortOrder.Asc:
                    return Syntax.SortDirection.Ascending;
                case SortOrder.Desc:
                    return Syntax.SortDirection.Descending;
                default:
                    // Only Asc and Desc map. Any other value throws ArgumentException with
                    // "sortOrder" as its message.
                    throw new ArgumentException("sortOrder");
            }
        }

        internal static Select ConvertSelect(AstSelect select)
        {
            string alias = null;
            if (select.Identifier != null)
            {
                alias = select.Identifier.Text;
            }

            // -1 means there is no TOP clause. For example, TOP 5 passes 5 to the select object,
            // and no TOP clause passes -1.
            int top = -1;
            if (select.HasTopClause)
            {
                top = select.TopCount;
            }
            // A variable select list builds a member projection. Otherwise the select names a
            // single alias.
            if (select.VariableSelectList)
            {
                List<MemberDeclaration> memberDeclarations = new List<MemberDeclaration>();
                foreach (AstMemberDeclarator astMemberDeclarator in select.SelectList)
                {
                    // The declared name has its ownership prefix removed. The member-access branch
                    // below does not use it, because that member keeps the name from its own path.
                    string identifier = ModelElement.StripOwnershipPrefix(astMemberDeclarator.Identifier);
                    // A bare identifier value is passed as text and is not converted as an
                    // expression.
                    if (astMemberDeclarator.Value.Type == QueryLanguageParser.IDENTIFIER)
                    {
                        memberDeclarations.Add(TCQLExpression.Member(identifier, astMemberDeclarator.Value.Text));
                    }
                    else if ((astMemberDeclarator.ChildCount == 1) && (astMemberDeclarator.Children[0].Type == QueryLanguageParser.MEMBERACCESS))
                    {
                        // A single MEMBERACCESS child marks a projected member path. Its converted
                        // expression is cast to MemberAccess.
                        AstMemberAccess astMemberAccess = astMemberDeclarator.Value as AstMemberAccess;

                        memberDeclarations.Add(TCQLExpression.Member(ConvertExpression(astMemberAccess) as MemberAccess));
                    }
                    else if ((astMemberDeclarator.ChildCount == 1) && (astMemberDeclarator.Children[0].Type == QueryLanguageParser.EQUAL))
                    {
                        // A single EQUAL child marks a computed member, and its value expression
                        // is converted. A declarator that matches none of the three forms adds no
                        // member.
                        memberDeclarations.Add(TCQLExpression.Member(identifier, ConvertExpression(astMemberDeclarator.Value)));
                    }
                }
                return new SelectNewWith(memberDeclarations, alias, top);
            }
            else
            {
                // Without a variable list, the text of the select identifier names the selected
                // alias.
                return TCQLExpression.SelectAlias(select.Identifier.Text, top);
            }
        }

        /// <summary>
        /// Maps a literal node to a constant. Typed literals are checked first, then null. STRINGLITERAL
        /// tokens are kept as their source text. An unmatched
        /// node throws ArgumentException.
        /// </summary>
        internal static Syntax.Constant ConvertLiteral(DaldaViaCommonTree node)
        {
            AstLiteral literal = node as AstLiteral;
            AstNullLiteral nullLiteral = node as AstNullLiteral;

            if (literal != null)
            {
                switch (literal.Type)
                {
                    // A boolean literal passes its boxed bool value through unchanged.
                    case QueryLanguageParser.LITERALBOOLEAN:
                        return TCQLExpression.Constant((bool) literal.Value);
                    case QueryLanguageParser.LITERALSTRING:
                        // Backslash-escaped quotes become plain quotes. For example, the source
                        // text it\'s becomes it's.
                        return TCQLExpression.Constant(literal.Text.Replace("\\'", "'").Replace(@"\""", @""""));
                    case QueryLanguageParser.LITERALNUMERIC:
                        // Numeric literals are unboxed as decimal, so the tree must store a
                        // decimal rather than an int, or the cast fails.
                        return TCQLExpression.Constant((decimal) literal.Value);
                    case QueryLanguageParser.LITERALDATE:
                        // Date and date-time literals both unbox a DateTime but produce different
                        // constant kinds.
                        return TCQLExpression.DateConstant((DateTime) literal.Value);
                    case QueryLanguageParser.LITERALDATETIME:
                        return TCQLExpression.DateTimeConstant((DateTime) literal.Value);
                    case QueryLanguageParser.LITERALGUID:
                        return TCQLExpression.Constant((Guid)literal.Value);
                }
            }
            // This point is reached only when no typed literal case returned.
            if (nullLiteral != null)
            {
                return TCQLExpression.Null;
            }
            if (node.Type == QueryLanguageParser.STRINGLITERAL)
            {
                // Unlike LITERALSTRING, no escape replacement is applied here.
                return TCQLExpression.Constant(node.Text);
            }

            throw new ArgumentException("node");
        }

        /// <summary>
        /// Dispatches on the runtime node type with as-casts. A node that is none of the listed
        /// kinds falls through to the IDENTIFIER check, then to ConvertLiteral, which throws for
        /// anything unknown.
        /// </summary>
        internal static Expression ConvertExpression(DaldaViaCommonTree expression)
        {
            // All casts are made first. The if chain below then decides by order, so a node
            // matching several types is handled by the first branch that tests it.
            AstLogicalOperator logicalOperatorExpression = expression as AstLogicalOperator;
            AstBinaryOperator binaryOperatorExpression = expression as AstBinaryOperator;
            AstLiteral literalExpression = expression as AstLiteral;
            AstMemberAccess identifierExpression = expression as AstMemberAccess;
            AstRelationalOperator relationalOperatorExpression = expression as AstRelationalOperator;
            AstStatement queryExpression = expression as AstStatement;
            AstAggregateFunction aggregateFunctionExpression = expression as AstAggregateFunction;
            AstFunction functionExpression = expression as AstFunction;
            AstInOperator inOperator = expression as AstInOperator;
            AstParameter parameter = expression as AstParameter;
            AstEnvironmentAccess environmentAccess = expression as AstEnvironmentAccess;
            AstHasChangedFunction hasChangedFunction = expression as AstHasChangedFunction;

            if (logicalOperatorExpression != null)
            {
                // Logical, arithmetic and relational operators share one pattern: map the token
                // type, convert both operands recursively, then combine them.
                return TCQLExpression.MakeBinary(ConvertLogicalOperation(logicalOperatorExpression.Type), ConvertExpression(logicalOperatorExpression.Left), ConvertExpression(logicalOperatorExpression.Right));
            }
            if (binaryOperatorExpression != null)
            {
				return TCQLExpression.MakeBinary(ConvertLogicalOperation(binaryOperatorExpression.Type), ConvertExpression(binaryOperatorExpression.Left), ConvertExpression(binaryOperatorExpression.Right));
            }
            if (literalExpression != null)
            {
                return ConvertLiteral(literalExpression);
            }
            if (identifierExpression != null)
            {
                if (identifierExpression.HasRelationReferencePath)
                {
                    // Relation path segments come first and the member comes last. For example,
                    // path Order, Customer with member Name gives Order, Customer, Name, qualified
                    // by the source.
                    return new Syntax.MemberAccess(identifierExpression.RelationReferencePath.Concat(new[] { identifierExpression.Member }), identifierExpression.Source);
                }
                else
                {
                    return new Syntax.MemberAccess(new[] { identifierExpression.Member }, identifierExpression.Source);
                }
            }
            if (relationalOperatorExpression != null)
            {
				BinaryOperator logicalOperation = ConvertLogicalOperation(relationalOperatorExpression.Type);
				Expression convertedLeft = ConvertExpression(relationalOperatorExpression.Left);
				Expression convertedRight = ConvertExpression(relationalOperatorExpression.Right);
				return TCQLExpression.MakeBinary(logicalOperation, convertedLeft, convertedRight);
            }
            if (queryExpression != null)
            {
                // A nested statement recurses into ConvertQuery, which is how subqueries inside
                // expressions are converted.
                return ConvertQuery(queryExpression);
            }
            if (aggregateFunctionExpression != null)
            {
                // Count ignores its operand and becomes a count with no arguments, while the other
                // aggregates convert their operand. An aggregate type matching no case leaves this
                // chain and falls through to the IDENTIFIER check and then ConvertLiteral.
                switch (aggregateFunctionExpression.AggregateFunctionType)
                {
                    case AggregateFunction.Average:
                        return TCQLExpression.Average(ConvertExpression(aggregateFunctionExpression.Expression));
                    case AggregateFunction.Count:
                        return TCQLExpression.Count();
                    case AggregateFunction.CountDistinct:
                        return TCQLExpression.CountDistinct(ConvertExpression(aggregateFunctionExpression.Expression));
                    case AggregateFunction.Max:
                        return TCQLExpression.Max(ConvertExpression(aggregateFunctionExpression.Expression));
                    case AggregateFunction.Min:
                        return TCQLExpression.Min(ConvertExpression(aggregateFunctionExpression.Expression));
                    case AggregateFunction.Sum:
                        return TCQLExpression.Sum(ConvertExpression(aggregateFunctionExpression.Expression));
                }
            }
            else if (functionExpression != null)
            {
                // Child 0 holds the function name and children from index 1 on are arguments. For
                // example, children f, a, b give a call to f with two converted arguments.
                List<Expression> arguments = new List<Expression>();
                for (int i = 1; i < functionExpression.ChildCount; i++)
                {
                    arguments.Add(ConvertExpression(functionExpression.Children[i] as DaldaViaCommonTree));
                }
                return TCQLExpression.FunctionCall(functionExpression.Children[0].Text, arguments.ToArray());
            }
            else if (inOperator != null)
            {
                // A negated IN maps to NotIn. Otherwise the operator is In.
                BinaryOperator sqlOperator = inOperator.Negated ? BinaryOperator.NotIn : BinaryOperator.In;
                Expression left = ConvertExpression(inOperator.Left);
                Expression right = null;

                // Right may be a named set with an optional scope, an inline literal list, a function
                // or a parameter. Any other form leaves right as null.
                if (inOperator.Right.Type == QueryLanguageParser.SET)
                {
                    // The first operand names the set. When exactly two operands are present, the
                    // second names its scope.
                    string namedSet = inOperator.RightOperandList.ElementAt(0).Text;
                    string scope = null;
                    if (inOperator.RightOperandList.Count() == 2)
                    {
                        scope = inOperator.RightOperandList.ElementAt(1).Text;
                    }
                    right = TCQLExpression.Set(namedSet, scope);
                }
                else if (inOperator.Right.Type == QueryLanguageParser.INLITERALLIST)
                {
                    // Each inline list item is converted in list order.
                    right = TCQLExpression.Set(inOperator.RightOperandList.Select(x => ConvertExpression(x)).ToArray());
                }
                else if ((inOperator.Right.Type == QueryLanguageParser.FUNCTION) || (inOperator.Right.Type == QueryLanguageParser.PARAMETERACCESS))
                {
                    // A function or parameter on the right is converted as an ordinary expression.
                    right = ConvertExpression(inOperator.Right);
                }
                return TCQLExpression.MakeBinary(sqlOperator, left, right);
            }
            else if (parameter != null)
            {
                // A parameter is referenced by its node text.
                return TCQLExpression.Parameter(parameter.Text);
            }
            else if (environmentAccess != null)
            {
                // Environment access reuses the member-access fields but puts the source first as
                // a path segment and fixes the qualifier to Environment. For example, source User
                // with member Name gives User, Name under Environment.
                identifierExpression = environmentAccess.MemberAccess;
                if (identifierExpression.HasRelationReferencePath)
                {
                    return new Syntax.MemberAccess(new[] { identifierExpression.Source }.Concat(identifierExpression.RelationReferencePath).Concat(new[] { identifierExpression.Member }), "Environment");
                }
                else
                {
                    return new Syntax.MemberAccess(new[] { identifierExpression.Source, identifierExpression.Member }, "Environment");
                }
            }
            else if (hasChangedFunction != null)
            {
                // The alias is passed through as text, and the three positional operands are
                // converted recursively.
                return new Syntax.HasChangedFunction(hasChangedFunction.Alias, ConvertExpression(hasChangedFunction.LastSentAnchor), ConvertExpression(hasChangedFunction.CurrentVersion), ConvertExpression(hasChangedFunction.ReplicaId));
            }
            if (expression.Type == QueryLanguageParser.IDENTIFIER)
            {
                // A bare identifier becomes a member access with an empty path, qualified by the
                // node's ToString text.
                return new Syntax.MemberAccess(Enumerable.Empty<string>(), (expression as AstIdentifier).ToString());
            }
            // Any node not handled above is treated as a literal.
            return ConvertLiteral(expression);
        }

        /// <summary>
        /// Maps a parser token type to a binary operator. Besides logical tokens, it covers
        /// comparison, arithmetic, LIKE and IN tokens, and any other token throws
        /// ArgumentException.
        /// </summary>
        internal static Syntax.BinaryOperator ConvertLogicalOperation(int operatorType)
        {
            switch (operatorType)
            {
                // OR and AND map to the short-circuit forms OrElse and AndAlso.
                case QueryLanguageParser.OR: return BinaryOperator.OrElse;
                case QueryLanguageParser.AND: return BinaryOperator.AndAlso;
                case QueryLanguageParser.LESSTHAN: return BinaryOperator.Less;
                case QueryLanguageParser.LTEQ: return BinaryOperator.LessEqual;
                case QueryLanguageParser.EQUAL: return BinaryOperator.Equals;
                case QueryLanguageParser.DIFFERENT: return BinaryOperator.Different;
                case QueryLanguageParser.GTEQ: return BinaryOperator.GreaterEqual;
                case QueryLanguageParser.GREATERTHAN: return BinaryOperator.Greater;
                case QueryLanguageParser.PLUS: return BinaryOperator.Addition;
                case QueryLanguageParser.MINUS: return BinaryOperator.Subtraction;
                case QueryLanguageParser.MULT: return BinaryOperator.Multiplication;
                case QueryLanguageParser.DIV: return BinaryOperator.Division;
                case QueryLanguageParser.LIKE: return BinaryOperator.Like;
                case QueryLanguageParser.NOTLIKE: return BinaryOperator.NotLike;
                case QueryLanguageParser.IN: return BinaryOperator.In;
                case QueryLanguageParser.NOTIN: return BinaryOperator.NotIn;
                default: throw new ArgumentException("logicalOperatorType");
            }
        }
        #endregion
    }
}
