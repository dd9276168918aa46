namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The <see cref="TransientFunction"/> class.
    /// </summary>
    internal abstract class TransientFunction : AbstractFunction
    {
        internal TransientFunction()
        {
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
            // The method that does the work is found by the linker from the function node, and
            // derived classes need not override this method when one exists.
            MethodInfo methodInfo = InMemoryFunctionLinker.FindTransientMethod(function);

            if (methodInfo == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot find main method on the function '{0}'. Consider to override 'GetExpressionTree' for the function.",
                        GetType().Name));
            }

            // The source context of the nearest enclosing provider is passed on so parameter
            // mapping can resolve names against the enclosing statement.
            var astSourceContext = function.FindAncestor<ISourceContextProvider>(function).SourceContext;

            var expressions = InMemoryFunctionLinker.MapMethodParameters(
                function,
                param,
                this.EnvironmentParameter,
                this.ExpressionParameters,
                this.IgnorePermissions,
                modelEntity,
                methodInfo,
                astSourceContext);

            // A static call with no instance, so the found method must be static.
            return Expression.Call(null, methodInfo, expressions);
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model entity element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            var context = function.FindAncestor<ISourceContextProvider>(function).SourceContext;

            // No matching method counts as valid here; the missing method only surfaces later as
            // an exception from GetExpressionTree.
            var methodInfo = InMemoryFunctionLinker.FindTransientMethod(function);

            return methodInfo == null ||
                   InMemoryFunctionLinker.ValidateParams(function, modelElement, methodInfo, paramInfo => paramInfo.ParameterType);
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
            // args[0] must be the AstFunction; if it is missing or has no transient method, this
            // throws a NullReferenceException.
            return InMemoryFunctionLinker.FindTransientMethod(args[0] as AstFunction).ReturnType;
        }
    }
}
