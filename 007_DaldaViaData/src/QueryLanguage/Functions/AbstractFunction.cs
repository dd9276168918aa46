namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DataModel;

    using ExpressionEvaluatorFunction = System.Func<EntityObject, Data.Environment, System.Collections.Generic.IEnumerable<Data.QueryLanguage.QueryParameter>, object>;

    /// <summary>
    /// Represents base class for algorithm functions (ABS, MIN, ...)
    /// </summary>
    internal abstract class AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the AbstractFunction class
        /// </summary>
        internal AbstractFunction() { }

        /// <summary>
        /// Parameter that can be referenced from within a function
        /// </summary>
        protected internal ParameterExpression EnvironmentParameter { get; set; }

        /// <summary>
        /// Parameter that can be referenced from within a function
        /// </summary>
        protected internal ParameterExpression ExpressionParameters { get; set; }

        /// <summary>
        /// Indicates whether to ignore permissions during the query parsing/execution
        /// </summary>
        protected internal bool IgnorePermissions { get; set; }

        /// <summary>
        /// Determines whether the given abstract syntax tree directly represents a literal value (for example, a literal or a parameter).
        /// </summary>
        /// <param name="parameter">parameter</param>
        /// <returns>True, if literal, false otherwise.</returns>
        public static bool IsConstantValue(ITree parameter)
        {
            // A query parameter counts as constant because its value is fixed for one query run.
            return parameter is AstLiteral || parameter is AstParameter;
        }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal abstract Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity);

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal abstract bool Validate(AstFunction function, ModelElement modelElement);

        /// <summary>
        /// Returns a System.Type instance that represents a real representation of the 
        /// used Expressions Function
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns>Type information</returns>
        protected internal abstract Type GetClrReturnType(params object[] args);

        /// <summary>
        /// Toggles the optimization of the given function
        /// </summary>
        /// <param name="function">The function</param>
        /// <param name="modelElement">The model element</param>
        /// <param name="environment">The environment</param>
        protected internal virtual void Optimize(AstFunction function, ModelElement modelElement, Data.Environment environment)
        {
            // Optimize all children first
            for (int i = 1; i < function.Children.Count; i++)
            {
                // Children start at index 1 because Children[0] is the function name token.
                DaldaViaCommonTree childTree = function.Children[i] as DaldaViaCommonTree;
                // Each child is optimized before this node so evaluatability below reflects
                // already folded children.
                childTree.Optimize(modelElement);
                // The child is swapped for its optimized form in place, so later steps and the
                // evaluation see the folded tree.
                function.ReplaceChildren(i, i, childTree.OptimizedTree);
            }

            // Constant folding needs a source context for parameter values; without any ancestor
            // providing one, the node is left as is.
            IList<ISourceContextProvider> scps = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(function);
            // IsOptimized prevents folding the same node twice; IsEvaluatable gets the function
            // node as args[0].
            if (!function.IsOptimized && this.IsEvaluatable(function) && scps != null && scps.Count > 0)
            {
                // Create a flat list of all query parameters in the source context
                IEnumerable<QueryParameter> queryParameters = scps.SelectMany(scp => scp.SourceContext.Parameters);

                // Compile the expression
                ExpressionEvaluatorFunction expressionEvaluator = ExpressionCompiler.CompileEnvironmentExpression<object>(TcqlTreeTranslator.ConvertToString(function, false), modelElement, false, queryParameters, null).Function;
                // The compiled expression runs with no entity, so only values that do not depend
                // on the current row can be folded; the result becomes a literal token.
                DaldaViaCommonTree clrTree = AstLiteral.CreateTokenFromClrValue(expressionEvaluator(null, environment, queryParameters));
                // The folded literal is stored as OptimizedTree and the parent link is set so
                // ancestor lookups work from the new node.
                function.OptimizedTree = clrTree;
                clrTree.Parent = function;
            }
        }

        /// <summary>
        /// Determines whether this instance is evaluatable.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>True, if evaluatable, false otherwise.</returns>
        protected internal virtual bool IsEvaluatable(params object[] args)
        {
            // By default every function is evaluatable if all children are evaluatable
            return ((args[0] as AstFunction).Children.Skip(1).OfType<DaldaViaCommonTree>().All(c => c.IsEvaluatable()));
        }

        /// <summary>
        /// Gets the constant value.
        /// </summary>
        /// <typeparam name="T">The type of the value</typeparam>
        /// <param name="parameter">The parameter.</param>
        /// <param name="astSourceContexts">The AST source contexts.</param>
        /// <returns>The value.</returns>
        protected static T GetConstantValue<T>(ITree parameter, IEnumerable<AstSourceContext> astSourceContexts)
        {
            // Wraps TryGetConstantValue and turns failure into an exception for callers that
            // require a constant.
            T result;
            if (TryGetConstantValue<T>(parameter, astSourceContexts, out result))
            {
                return result;
            }

            // Reached when the tree is neither a literal nor a parameter, or no source context
            // knows the parameter.
            throw new Exception("Could not determine constant value.");
        }

        /// <summary>
        /// Tries to get the constant value.
        /// </summary>
        /// <typeparam name="T">The type of the value</typeparam>
        /// <param name="parameter">The parameter.</param>
        /// <param name="astSourceContexts">The AST source contexts.</param>
        /// <param name="result">The result.</param>
        /// <returns>True on success, false otherwise.</returns>
        protected static bool TryGetConstantValue<T>(ITree parameter, IEnumerable<AstSourceContext> astSourceContexts, out T result)
        {
            // Only parameters and literals can yield constants, matching IsConstantValue.
            AstParameter paramTree = parameter as AstParameter;
            AstLiteral literalTree = parameter as AstLiteral;
            if (paramTree != null)
            {
                object value = null;
                // The first source context that knows the parameter wins; later ones are not
                // consulted.
                foreach (var scp in astSourceContexts)
                {
                    if (scp.TryGetParameterValue(paramTree.Text, out value))
                    {
                        // The cast throws InvalidCastException when the stored value is not of
                        // type T, for example a boxed int read as decimal.
                        result = (T)value;
                        return true;
                    }
                }
            }
            else if (literalTree != null)
            {
                // A literal's stored value is cast directly to T under the same cast rules.
                result = (T)literalTree.Value;
                return true;
            }

            result = default(T);
            return false;
        }
    }

}
