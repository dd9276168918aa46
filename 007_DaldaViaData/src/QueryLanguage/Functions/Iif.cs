/*
 * Implements a three-argument conditional in which a boolean test picks between a true value and a
 * false value. GetClrReturnType derives a single result type from the two branch types and lifts
 * value types to Nullable; GetExpressionTree and Validate rely on the same matching rules.
 * Optimize runs on the tree before compilation. Inside a query with source contexts, it folds
 * whatever parts can be evaluated up front into literal or parameter tokens and registers any new
 * parameters with every enclosing source context.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;



namespace DaldaVia.Data.QueryLanguage.Functions
{
    internal class Iif : AbstractFunction
    {
        internal Iif()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            var testExpr = function.Children[1];
            var trueNode = function.Children[2];
            var falseNode = function.Children[3];

            // The result type is computed before the children are translated, because each
            // ConvertToExpressionTree call below overwrites the out variable type; the value is
            // reapplied afterwards.
            var funcClrReturnType = GetClrReturnType(function, modelEntity);

            Type type = funcClrReturnType;
            var testExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)testExpr, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
            var trueCaseExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)trueNode, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
            var falseCaseExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)falseNode, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);

            if (funcClrReturnType != null)
            {
                // Reference types and types that are already Nullable pass through, and any other
                // value type is wrapped, so decimal becomes decimal?. This lets a branch that
                // yields null still convert to the shared type.
                type = funcClrReturnType.IsGenericType && funcClrReturnType.GetGenericTypeDefinition().Equals(typeof(Nullable<>)) || !funcClrReturnType.IsValueType ? funcClrReturnType : typeof(Nullable<>).MakeGenericType(funcClrReturnType);
            }
            else
            {
                type = funcClrReturnType;
            }

            // Expression.Condition requires both branches to have the same type, so each branch is
            // converted to it, and the test is converted to bool.
            return Expression.Condition(
                Expression.Convert(testExpression, typeof(bool)),
                Expression.Convert(trueCaseExpression, type),
                Expression.Convert(falseCaseExpression, type));
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Only children 1 to 3 are read: the test, the true value and the false value.
            if (function.Children.Count != 4)
            {
                return false;
            }

            var testExpr = ((DaldaViaCommonTree)function.Children[1]).GetClrType();
            var trueExpr = ((DaldaViaCommonTree)function.Children[2]).GetClrType();
            var falseExpr = ((DaldaViaCommonTree)function.Children[3]).GetClrType();

            if (testExpr != typeof(bool?) && testExpr != typeof(bool))
            {
                return false;
            }

            // Branch types that differ pass only when one is the Nullable form of the other or the
            // other has no type. For example, int? with int passes, while int? with string fails.
            if (trueExpr != falseExpr)
            {
                if (trueExpr != null && falseExpr != null && !trueExpr.IsNullableType() && !falseExpr.IsNullableType())
                {
                    return false;
                }
                if (trueExpr.IsNullableType() && trueExpr.GetGenericArguments()[0] != falseExpr && falseExpr != null)
                {
                    return false;
                }
                if (falseExpr.IsNullableType() && falseExpr.GetGenericArguments()[0] != trueExpr && trueExpr != null)
                {
                    return false;
                }
            }

            return true;
        }

        protected internal override void Optimize(AstFunction function, ModelElement modelElement, Environment environment)
        {
            // Optimization happens only beneath an ancestor that provides a source context,
            // because folded values may have to be registered there as parameters.
            var sourceContextProviderList = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>((DaldaViaCommonTree)function);
            if (sourceContextProviderList != null && sourceContextProviderList.Count > 0)
            {
                var parameters = sourceContextProviderList.SelectMany(scp => scp.SourceContext.Parameters);
                var trueArg = function.Children[2] as DaldaViaCommonTree;
                var falseArg = function.Children[3] as DaldaViaCommonTree;

                var testArg = function.Children[1] as DaldaViaCommonTree;

                // Three cases follow: the whole call can be evaluated, only the test can be, or
                // only the branches may be.
                if (testArg.IsEvaluatable())
                {
                    if (function.IsEvaluatable())
                    {
                        // The whole conditional is folded into a single token through
                        // SetOptimizedTree.
                        SetOptimizedTree(function, function, modelElement, environment, parameters, sourceContextProviderList);
                    }
                    else
                    {
                        // The test is evaluated once here. Exactly one of the two blocks that
                        // follow runs, and the branch that was not chosen is left out of
                        // OptimizedTree.
                        bool testResult = (ExpressionCompiler.EvaluateExpression(testArg, modelElement, false, parameters, null, environment) as bool?) == true;
                        if (testResult)
                        {
                            // The chosen branch becomes the optimized tree, either as a freshly
                            // evaluated token or as that branch's own OptimizedTree.
                            if (trueArg.IsEvaluatable() && trueArg.GetType() != typeof(AstLiteral))
                            {
                                object value = ExpressionCompiler.EvaluateExpression(trueArg, modelElement, false, parameters, null, environment);
                                DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                                function.OptimizedTree = token;
                                token.Parent = function;
                                if (token is AstParameter)
                                {
                                    // When the value became a parameter rather than an inline
                                    // literal, its name and value are added to every source
                                    // context so the parameter resolves when the query runs.
                                    sourceContextProviderList.ToList().ForEach(scp => scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)));
                                }
                            }
                            else
                            {
                                function.OptimizedTree = trueArg.OptimizedTree;
                            }
                        }
                        if (!testResult)
                        {
                            if (falseArg.IsEvaluatable() && falseArg.GetType() != typeof(AstLiteral))
                            {
                                object value = ExpressionCompiler.EvaluateExpression(falseArg, modelElement, false, parameters, null, environment);
                                DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                                function.OptimizedTree = token;
                                token.Parent = function;
                                if (token is AstParameter)
                                {
                                    sourceContextProviderList.ToList().ForEach(scp => scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)));
                                }
                            }
                            else
                            {
                                function.OptimizedTree = falseArg.OptimizedTree;
                            }
                        }
                    }
                }
                else
                {
                    // With a test that cannot be evaluated up front, each branch that can be
                    // evaluated and is not already a literal is replaced in place with a token, so
                    // only the test stays dynamic. OptimizedTree is not set in this case.
                    if (trueArg.IsEvaluatable() && trueArg.GetType() != typeof(AstLiteral))
                    {
                        object value = ExpressionCompiler.EvaluateExpression(trueArg, modelElement, false, parameters, null, environment);
                        DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);

                        // Replace true case argument with token
                        function.ReplaceChildren(2, 2, token);
                        token.Parent = function;
                        if (token is AstParameter)
                        {
                            sourceContextProviderList.ToList().ForEach(scp => scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)));
                        }
                    }
                    if (falseArg.IsEvaluatable() && falseArg.GetType() != typeof(AstLiteral))
                    {
                        object value = ExpressionCompiler.EvaluateExpression(falseArg, modelElement, false, parameters, null, environment);
                        DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);

                        // Replace false case argument with token
                        function.ReplaceChildren(3, 3, token);
                        token.Parent = function;
                        if (token is AstParameter)
                        {
                            sourceContextProviderList.ToList().ForEach(scp => scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)));
                        }
                    }
                }
            }
        }

        protected internal override bool IsEvaluatable(params object[] args)
        {
            AstFunction function= args[0] as AstFunction;
            // The function's own type must also be known, so a conditional whose branches both
            // have no type is never evaluatable.
            return (function.Children[1] as DaldaViaCommonTree).IsEvaluatable() && (function.Children[2] as DaldaViaCommonTree).IsEvaluatable() && (function.Children[3] as DaldaViaCommonTree).IsEvaluatable() && function.GetClrType() != null;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            // args[0] must be the Iif AstFunction. Only the branch types count here; the type of
            // the test is ignored.
            var trueType = ((DaldaViaCommonTree)((AstFunction)args[0]).Children[2]).GetClrType();
            var falseType = ((DaldaViaCommonTree)((AstFunction)args[0]).Children[3]).GetClrType();

            if (trueType == null && falseType == null)
                return null;

            // Matching types are lifted: int and int give int?, while string and string stay
            // string.
            if (trueType == falseType)
            {
                return trueType.IsValueType && !trueType.IsNullableType() ? typeof(Nullable<>).MakeGenericType(trueType) : trueType;
            }

            if (trueType == null)
            {
                return falseType.IsValueType && !falseType.IsNullableType() ? typeof(Nullable<>).MakeGenericType(falseType) : falseType;
            }

            if (falseType == null)
            {
                return trueType.IsValueType && !trueType.IsNullableType() ? typeof(Nullable<>).MakeGenericType(trueType) : trueType;
            }

            // A Nullable branch absorbs its underlying type, so decimal? and decimal give
            // decimal?.
            if (trueType.IsNullableType() && trueType.GetGenericArguments()[0] == falseType)
            {
                return trueType;
            }

            if (falseType.IsNullableType() && falseType.GetGenericArguments()[0] == trueType)
            {
                return falseType;
            }

            // Any other pair, such as int? and string, is rejected, with both type names in the
            // message.
            throw new ArgumentException(String.Format(CultureInfo.InvariantCulture,"The result types of the iif expression are not equal. true-case: {0} false-case: {1}", trueType.ToString(), falseType.ToString()));
        }

        private void SetOptimizedTree(AstFunction function, DaldaViaCommonTree expression, ModelElement modelElement, Environment environment, IEnumerable<QueryParameter> parameters, IEnumerable<ISourceContextProvider> sourceContextProviderList)
        {
            // Evaluates the expression into a literal or parameter token unless it is already a
            // literal. Otherwise the expression itself becomes OptimizedTree.
            if (expression.IsEvaluatable() && expression.GetType() != typeof(AstLiteral))
            {
                object value = ExpressionCompiler.EvaluateExpression(expression, modelElement, false, parameters, null, environment);
                DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                function.OptimizedTree = token;
                token.Parent = function;
                if (token is AstParameter)
                {
                    // This is the same registration as in Optimize, so every parameter token has a
                    // matching query parameter in each source context.
                    sourceContextProviderList.ToList().ForEach(scp => scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)));
                }
            }
            else
            {
                function.OptimizedTree = expression;
            }
        }
    }
}
