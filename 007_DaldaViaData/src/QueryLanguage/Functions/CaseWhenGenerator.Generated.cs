/*
 * Builds query-tree nodes that turn a lookup table into a case/when function node, for either a
 * key (Guid) match or a date-effective match. CreateFromDictionary wraps a flat Guid table, and
 * the two CreateFromHistoricalDictionary overloads nest the two kinds of lookup in either order
 * through an extractor delegate that builds each branch result. CreateMatching and
 * CreateHistorical each return just a literal when the table is empty or the matched expression is
 * a constant. Otherwise they parse a bare ":CaseWhenGenerator()" function node, attach a fresh
 * generator as its payload, and fill its Tuples, MatchingExpression and ElseValue. Every node
 * stored there is then parented to the function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlTypes;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// Generates additional nodes for the function('case when')
    /// </summary>
    internal class CaseWhenGenerator<TResult> : AbstractFunction
    {
        /// <summary>
        /// Token type given to the tree adaptor when it creates the parameter node for each
        /// dictionary key.
        /// </summary>
        private const int ParameterTokenType = 83;
        /// <summary>
        /// Token type used with the text "&lt;=" to build each date comparison node.
        /// </summary>
        private const int LessOrEqualTokenType = 63;

        /// <summary>
        /// Expression the Guid keys are compared against; CreateHistorical never sets it, because
        /// there the date lies inside each tuple's condition.
        /// </summary>
        private DaldaViaCommonTree matchingExpression = null;
        /// <summary>
        /// Pairs of (condition or key node, result node), kept in the order the branches are built.
        /// </summary>
        private IEnumerable<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>> tuples = null;
        private DaldaViaCommonTree elseValue = null;

        internal CaseWhenGenerator()
        {
        }

        public IEnumerable<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>> Tuples
        {
            get { return tuples; }
            set { tuples = value; }
        }

        public DaldaViaCommonTree MatchingExpression
        {
            get { return matchingExpression; }
            set { matchingExpression = value; }
        }

        public DaldaViaCommonTree ElseValue
        {
            get { return elseValue; }
            set { elseValue = value; }
        }

        internal static DaldaViaCommonTree CreateFromDictionary
            (AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, Dictionary<Guid, TResult> dictionary, TResult elseValue)
        {
            return CreateMatching(statement, sourceContexts, matchingExpression, dictionary, GetConstant, elseValue);
        }

        /// <summary>
        /// Guid outer, date inner: the key picks a per-key date table, and that table is resolved
        /// against dateExpression; both levels fall back to elseValue.
        /// </summary>
        internal static DaldaViaCommonTree CreateFromHistoricalDictionary
            (AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, DaldaViaCommonTree dateExpression,
            Dictionary<Guid, Dictionary<DateTime, TResult>> dictionary, TResult elseValue, DateTime? elseValueFromDate = null)
        {
            // Outer lookup has the "matchingExpression"
            Func<Dictionary<DateTime, TResult>, DaldaViaCommonTree> innerGenerator =
                (Dictionary<DateTime, TResult> innerDictionary) =>
                {
                    return CreateHistorical(statement, sourceContexts, dateExpression, innerDictionary, GetConstant, elseValue, elseValueFromDate);
                };
            return CreateMatching(statement, sourceContexts, matchingExpression, dictionary, innerGenerator, elseValue);
        }

        /// <summary>
        /// Date outer, Guid inner: the latest effective date picks a Guid table, which is then
        /// matched against matchingExpression.
        /// </summary>
        internal static DaldaViaCommonTree CreateFromHistoricalDictionary
            (AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression, DaldaViaCommonTree dateExpression, 
            Dictionary<DateTime, Dictionary<Guid, TResult>> dictionary, TResult elseValue, DateTime? elseValueFromDate = null)
        {
            // Outer lookup has the "dateExpression"
            Func<Dictionary<Guid, TResult>, DaldaViaCommonTree> innerGenerator =
                (Dictionary<Guid, TResult> innerDictionary) =>
                {
                    return CreateMatching(statement, sourceContexts, matchingExpression, innerDictionary, GetConstant, elseValue);
                };
            return CreateHistorical(statement, sourceContexts, dateExpression, dictionary, innerGenerator, elseValue, elseValueFromDate);
        }

        /// <summary>
        /// Only SQL-style generation is supported; any attempt to build an in-memory expression
        /// tree throws.
        /// </summary>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            throw new NotSupportedException("Function is not supported in-memory");
        }

        protected internal override bool IsEvaluatable(params object[] args)
        {
            return false;
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(TResult);
        }

        private static DaldaViaCommonTree CreateMatching<TDict>
            (AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression,
            Dictionary<Guid, TDict> dictionary, Func<TDict, DaldaViaCommonTree> extractor, TResult elseValue)
        {
            // With no entries there is nothing to match, so the else value is returned as a plain
            // literal and no case node is created.
            if (dictionary == null || !dictionary.Any())
                return AstLiteral.CreateTokenFromClrValue(elseValue);

            // A constant key is looked up while the tree is being built, and only the chosen
            // branch is emitted.
            if (IsConstantValue(matchingExpression))
            {
                // Lookup can be resolved right away
                var key = GetConstantValue<Guid>(matchingExpression, sourceContexts);
                if (dictionary.ContainsKey(key))
                    return extractor(dictionary[key]);
                return AstLiteral.CreateTokenFromClrValue(elseValue);
            }

            // A case node is obtained by parsing an empty call, then validated against the source
            // entity before any children are attached.
            var expression = new QueryLanguageExpression(":CaseWhenGenerator()", false);
            expression.Parse();
            var function = expression.ExpressionSyntaxTree as AstFunction;
            var generator = new CaseWhenGenerator<TResult>();
            function.Payload = generator;
            expression.ExpressionSyntaxTree.Validate(statement.FromClause.SourceEntity, false, null);

            var adaptor = new QueryLanguageTreeAdaptor();
            // Each key is registered as a parameter on the first AstFrom in sourceContexts, where
            // First throws if there is none. ToArray fixes the nodes, so the parenting loop below
            // sees the same instances that Tuples holds.
            generator.Tuples = dictionary.Select(d =>
                {
                    var parameter = sourceContexts.OfType<AstFrom>().First().GetOrAddParameterByValue(d.Key);
                    return new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(
                        adaptor.Create(ParameterTokenType, parameter.Name) as AstParameter, extractor(d.Value));
                }).ToArray();
            foreach (var tuple in generator.Tuples)
            {
                adaptor.SetParent(tuple.Item1, function);
                adaptor.SetParent(tuple.Item2, function);
            }

            generator.MatchingExpression = matchingExpression;
            adaptor.SetParent(generator.MatchingExpression, function);
            generator.ElseValue = AstLiteral.CreateTokenFromClrValue(elseValue);
            adaptor.SetParent(generator.ElseValue, function);
            return function;
        }

        /// <summary>
        /// matchingExpression here is the date expression. Example with keys D1 &lt; D2 and no
        /// elseValueFromDate: a constant date between D1 and D2 selects D1's value, and one before
        /// D1 gets the else value.
        /// </summary>
        private static DaldaViaCommonTree CreateHistorical<TDict>
            (AstStatement statement, IEnumerable<AstSourceContext> sourceContexts, DaldaViaCommonTree matchingExpression,
            Dictionary<DateTime, TDict> dictionary, Func<TDict, DaldaViaCommonTree> extractor, TResult elseValue, DateTime? elseValueFromDate)
        {
            if (dictionary == null || !dictionary.Any())
                return AstLiteral.CreateTokenFromClrValue(elseValue);

            if (IsConstantValue(matchingExpression))
            {
                // Lookup can be resolved right away
                var matchingConstant = GetConstantValue<DateTime>(matchingExpression, sourceContexts);
                // Only entries that have taken effect by the constant date qualify, and the latest
                // of them wins.
                var candidates = dictionary.OrderByDescending(h => h.Key).Where(v => v.Key <= matchingConstant);
                // A date on or after elseValueFromDate falls back to the else value even when
                // entries qualify.
                if (candidates.Any() && (!elseValueFromDate.HasValue || matchingConstant < elseValueFromDate.Value))
                    return extractor(candidates.OrderByDescending(h => h.Key).First().Value);
                return AstLiteral.CreateTokenFromClrValue(elseValue);
            }

            var adaptor = new QueryLanguageTreeAdaptor();
            // Builds "literal date <= date expression" as a comparison node. It is parented to the
            // FROM clause and validated so that its types resolve before it is used as a branch
            // condition.
            Func<DateTime, DaldaViaCommonTree, int, string, DaldaViaCommonTree> dateExpressionGenerator =
                (DateTime leftDate, DaldaViaCommonTree rightDateExpr, int tokenType, string tokenText) =>
                {
                    var comparison = adaptor.Create(adaptor.CreateToken(tokenType, tokenText)) as DaldaViaCommonTree;
                    var left = AstLiteral.CreateTokenFromClrValue(leftDate);
                    adaptor.AddChild(comparison, left);
                    adaptor.AddChild(comparison, rightDateExpr);
                    comparison.Parent = statement.FromClause;
                    comparison.Validate(statement.FromClause.SourceEntity, false, null);
                    return comparison;
                };

            var expression = new QueryLanguageExpression(":CaseWhenGenerator()", false);
            expression.Parse();
            var function = expression.ExpressionSyntaxTree as AstFunction;
            var generator = new CaseWhenGenerator<TResult>();
            function.Payload = generator;
            expression.ExpressionSyntaxTree.Validate(statement.FromClause.SourceEntity, false, null);

            // Branches run from latest to earliest date, so, taken in order, the first condition
            // that holds belongs to the most recent entry that has taken effect. This query is
            // lazy until AddRange or ToArray below runs it once.
            var orderedTuples = dictionary.OrderByDescending(h => h.Key).Select(h =>
                new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(
                    dateExpressionGenerator(h.Key, matchingExpression, LessOrEqualTokenType, "<="), extractor(h.Value)));
            // The cut-off branch goes first, so any date at or after elseValueFromDate takes the
            // else value before the dated entries are tested. This matches the constant path
            // above.
            if (elseValueFromDate.HasValue)
            {
                // From the given date on, the else value applies
                var historicalTuples = new List<Tuple<DaldaViaCommonTree, DaldaViaCommonTree>>
                {
                    new Tuple<DaldaViaCommonTree, DaldaViaCommonTree>(
                        dateExpressionGenerator(elseValueFromDate.Value, matchingExpression, LessOrEqualTokenType, "<="),
                        AstLiteral.CreateTokenFromClrValue(elseValue))
                };
                historicalTuples.AddRange(orderedTuples);
                generator.Tuples = historicalTuples;
            }
            else
            {
                generator.Tuples = orderedTuples.ToArray();
            }

            // The else value covers dates earlier than every key.
            generator.ElseValue = AstLiteral.CreateTokenFromClrValue(elseValue);
            foreach (var tuple in generator.Tuples)
            {
                adaptor.SetParent(tuple.Item1, function);
                adaptor.SetParent(tuple.Item2, function);
            }
            adaptor.SetParent(generator.ElseValue, function);
            return function;
        }

        private static DaldaViaCommonTree GetConstant(TResult value)
        {
            return AstLiteral.CreateTokenFromClrValue(value);
        }
    }
}
