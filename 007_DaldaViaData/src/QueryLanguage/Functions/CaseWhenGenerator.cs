using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// The <see cref="CaseWhenGenerator{TResult}"/> class.
    /// </summary>
    /// <typeparam name="TResult">The result type.</typeparam>
    internal class CaseWhenGenerator<TResult> : AbstractFunction
    {
        /// <summary>
        /// These fields are the payload filled by CreateMatching and CreateHistorical; the function
        /// node only carries them and cannot run in memory.
        /// </summary>
        private DaldaViaCommonTree matchingExpression;
        private IEnumerable<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>> tuples;
        private DaldaViaCommonTree elseValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="CaseWhenGenerator{TResult}"/> class.
        /// </summary>
        internal CaseWhenGenerator()
        {
        }

        /// <summary>
        /// Gets or sets the tuples.
        /// </summary>
        public IEnumerable<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>> Tuples
        {
            get { return this.tuples; }
            set { this.tuples = value; }
        }

        /// <summary>
        /// Gets or sets the matching expression.
        /// </summary>
        public DaldaViaCommonTree MatchingExpression
        {
            get { return this.matchingExpression; }
            set { this.matchingExpression = value; }
        }

        /// <summary>
        /// Gets or sets the else value.
        /// </summary>
        public DaldaViaCommonTree ElseValue
        {
            get { return this.elseValue; }
            set { this.elseValue = value; }
        }

        /// <summary>
        /// Transforms a dictionary of values into the related tree.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="sourceContexts">The ast source contexts.</param>
        /// <param name="matchingExpression">The matching expression.</param>
        /// <param name="dictionary">The dictionary to generate map from.</param>
        /// <param name="elseValue">The else value.</param>
        /// <returns>The related tree instance.</returns>
        internal static DaldaViaCommonTree CreateFromDictionary(AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, Dictionary<Guid, TResult> dictionary, TResult elseValue)
        {
            // Each dictionary value becomes a literal constant branch.
            return CreateMatching(statement, sourceContexts, matchingExpression, dictionary, GetConstant, elseValue);
        }

        /// <summary>
        /// Transforms a historical dictionary of values into the related tree.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="sourceContexts">The ast source contexts.</param>
        /// <param name="matchingExpression">The matching expression.</param>
        /// <param name="dateExpression">The date expression.</param>
        /// <param name="dictionary">The dictionary to generate map from.</param>
        /// <param name="elseValue">The else value.</param>
        /// <param name="elseValueFromDate">The start date of the else branch.</param>
        /// <returns>The related tree instance.</returns>
        internal static DaldaViaCommonTree CreateFromHistoricalDictionary(AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, DaldaViaCommonTree dateExpression, Dictionary<Guid, Dictionary<DateTime, TResult>> dictionary, TResult elseValue, DateTime? elseValueFromDate = null)
        {
            // Outer lookup by key, inner lookup by date: each key's branch is itself a date-based
            // case tree.
            Func<Dictionary<DateTime, TResult>, DaldaViaCommonTree> extractor = (innerDictionary) => CreateHistorical(statement, sourceContexts, dateExpression, innerDictionary, GetConstant, elseValue, elseValueFromDate);
            return CreateMatching(statement, sourceContexts, matchingExpression, dictionary, extractor, elseValue);
        }

        /// <summary>
        /// Transforms a historical dictionary of values into the related tree.
        /// </summary>
        /// <param name="statement">The statement.</param>
        /// <param name="sourceContexts">The ast source contexts.</param>
        /// <param name="matchingExpression">The matching expression.</param>
        /// <param name="dateExpression">The date expression.</param>
        /// <param name="dictionary">The dictionary to generate map from.</param>
        /// <param name="elseValue">The else value.</param>
        /// <param name="elseValueFromDate">The start date of the else branch.</param>
        /// <returns>The related tree instance.</returns>
        internal static DaldaViaCommonTree CreateFromHistoricalDictionary(AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, DaldaViaCommonTree dateExpression, Dictionary<DateTime, Dictionary<Guid, TResult>> dictionary, TResult elseValue, DateTime? elseValueFromDate = null)
        {
            // Outer lookup by date, inner lookup by key: each date's branch is itself a key-based
            // case tree.
            Func<Dictionary<Guid, TResult>, DaldaViaCommonTree> extractor = (innerDictionary) => CreateMatching(statement, sourceContexts, matchingExpression, innerDictionary, GetConstant, elseValue);
            return CreateHistorical(statement, sourceContexts, dateExpression, dictionary, extractor, elseValue, elseValueFromDate);
        }

        /// <summary>
        /// Returns the expression tree for this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="param">The current parameter expression.</param>
        /// <param name="modelEntity">The current entity.</param>
        /// <returns>The expression tree.</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // These trees exist only for translation to the data store; evaluating them in memory
            // is refused.
            throw new NotSupportedException("Function is not supported in-memory");
        }

        /// <summary>
        /// Never evaluated at parse time, so the generated case tree is kept for translation.
        /// </summary>
        protected internal override bool IsEvaluatable(params object[] args)
        {
            return false;
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model entity element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            return true;
        }

        /// <summary>
        /// Gets the CLR type that is returned by this function as an data model type.
        /// The result type cannot be <see cref="System.Nullable"/> because the
        /// data model does not supports this feature on type level.
        /// </summary>
        /// <param name="args">The optional arguments to dynamically analyze this type.</param>
        /// <returns>The CLR type as a data model type.</returns>
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(TResult);
        }

        private static DaldaViaCommonTree CreateMatching<TDict>(AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, Dictionary<Guid, TDict> dictionary, Func<TDict, DaldaViaCommonTree> extractor, TResult elseValue)
        {
            // A null or empty map always collapses to the else literal.
            if (dictionary != null && dictionary.Any())
            {
                // A constant key is resolved now, so no case tree is built and only the matching
                // branch or the else literal is returned.
                if (IsConstantValue(matchingExpression))
                {
                    var matchingConstant = GetConstantValue<Guid>(matchingExpression, sourceContexts);

                    if (dictionary.ContainsKey(matchingConstant))
                    {
                        return extractor(dictionary[matchingConstant]);
                    }
                    else
                    {
                        return AstLiteral.CreateTokenFromClrValue(elseValue);
                    }
                }
                else
                {
                    var script = ":CaseWhenGenerator()";
                    var queryExpression = new QueryLanguageExpression(script, false);
                    queryExpression.Parse();
                    var function = queryExpression.ExpressionSyntaxTree as AstFunction;

                    // initiate the payload of the function...
                    var payload = new CaseWhenGenerator<TResult>();
                    function.Payload = payload;
                    queryExpression.ExpressionSyntaxTree.Validate(statement.FromClause.SourceEntity, false);

                    var tt = new QueryLanguageTreeAdaptor();
                    payload.Tuples =
                        dictionary.Select(
                            d =>
                                {
                                    // Keys become named query parameters on the first from clause,
                                    // reused when the same value was added before.
                                    var param = sourceContexts.OfType<AstFrom>().First().GetOrAddParameterByValue(d.Key);
                                    return new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(tt.Create((int)TokenType.Parameter, param.Name) as AstParameter, extractor(d.Value));
                                }).ToArray();

                    // Each branch node is parented under the function so later passes can walk up
                    // to the statement.
                    foreach (var tuple in payload.Tuples)
                    {
                        tt.SetParent(tuple.Item1, function);
                        tt.SetParent(tuple.Item2, function);
                    }

                    payload.MatchingExpression = matchingExpression;
                    tt.SetParent(payload.MatchingExpression, function);

                    payload.ElseValue = AstLiteral.CreateTokenFromClrValue(elseValue);
                    tt.SetParent(payload.ElseValue, function);

                    return function;
                }
            }
            else
            {
                return AstLiteral.CreateTokenFromClrValue(elseValue);
            }
        }

        private static DaldaViaCommonTree CreateHistorical<TDict>(AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, Dictionary<DateTime, TDict> dictionary, Func<TDict, DaldaViaCommonTree> extractor, TResult elseValue, DateTime? elseValueFromDate)
        {
            if (dictionary != null && dictionary.Any())
            {
                if (IsConstantValue(matchingExpression))
                {
                    var matchingConstant = GetConstantValue<DateTime>(matchingExpression, sourceContexts);
                    // Only entries that start on or before the date count, e.g. with keys Jan 1
                    // and Jul 1 and date Mar 5, the Jan 1 entry applies.
                    var items = dictionary.OrderByDescending(h => h.Key).Where(v => v.Key <= matchingConstant);

                    // At or after elseValueFromDate the else value wins even if a dated entry
                    // exists.
                    if (items.Any() &&
                        (!elseValueFromDate.HasValue || matchingConstant < elseValueFromDate))
                    {
                        var item = items.OrderByDescending(h => h.Key).First();
                        return extractor(item.Value);
                    }
                    else
                    {
                        return AstLiteral.CreateTokenFromClrValue(elseValue);
                    }
                }
                else
                {
                    var tt = new QueryLanguageTreeAdaptor();

                    // Builds a comparison node "leftDate <= rightDateExpr" and validates it
                    // against the statement's source entity.
                    Func<DateTime, DaldaViaCommonTree, int, string, DaldaViaCommonTree> dateExpressionGenerator = (leftDate, rightDateExpr, tokenType, tokenText) =>
                    {
                        var dateComparisonFunction = tt.Create(tt.CreateToken(tokenType, tokenText)) as DaldaViaCommonTree;

                        var leftDateLiteral = AstLiteral.CreateTokenFromClrValue(leftDate);
                        tt.AddChild(dateComparisonFunction, leftDateLiteral);
                        tt.AddChild(dateComparisonFunction, rightDateExpr);

                        // The parent must be set before validation so the node can resolve against
                        // the from clause.
                        dateComparisonFunction.Parent = statement.FromClause;
                        dateComparisonFunction.Validate(statement.FromClause.SourceEntity, false);

                        return dateComparisonFunction;
                    };

                    var script = ":CaseWhenGenerator()";
                    var queryExpression = new QueryLanguageExpression(script, false);

                    // a :CaseWhenGenerator() function with an empty payload (we check later)
                    queryExpression.Parse();
                    
                    var function = queryExpression.ExpressionSyntaxTree as AstFunction;

                    // initiate the payload of the function...
                    var payload = new CaseWhenGenerator<TResult>();
                    function.Payload = payload;
                    queryExpression.ExpressionSyntaxTree.Validate(statement.FromClause.SourceEntity, false);

                    // The else cutoff comes first so, if branches are checked in order, dates from
                    // the cutoff on take the else value before any dated entry.
                    if (elseValueFromDate.HasValue)
                    {
                        var tuples = new List<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>>(
                            new[] { new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(dateExpressionGenerator(elseValueFromDate.Value, matchingExpression, (int)TokenType.LessThanOrEqual, "<="), AstLiteral.CreateTokenFromClrValue(elseValue)) });

                        tuples.AddRange(
                            dictionary.OrderByDescending(h => h.Key)
                                .Select(
                                    h => new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(dateExpressionGenerator(h.Key, matchingExpression, (int)TokenType.LessThanOrEqual, "<="), extractor(h.Value))));
                        payload.Tuples = tuples;
                    }
                    else
                    {
                        payload.Tuples =
                            dictionary.OrderByDescending(h => h.Key)
                                .Select(
                                    h => new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(dateExpressionGenerator(h.Key, matchingExpression, (int)TokenType.LessThanOrEqual, "<="), extractor(h.Value)))
                                .ToArray();
                    }

                    payload.ElseValue = AstLiteral.CreateTokenFromClrValue(elseValue);

                    foreach (var tuple in payload.Tuples)
                    {
                        tt.SetParent(tuple.Item1, function);
                        tt.SetParent(tuple.Item2, function);
                    }

                    tt.SetParent(payload.ElseValue, function);

                    return function;
                }
            }
            else
            {
                return AstLiteral.CreateTokenFromClrValue(elseValue);
            }
        }

        /// <summary>
        /// Wraps a value as a literal token so it can serve as an extractor.
        /// </summary>
        private static DaldaViaCommonTree GetConstant(TResult value)
        {
            return AstLiteral.CreateTokenFromClrValue(value);
        }
    }
}
