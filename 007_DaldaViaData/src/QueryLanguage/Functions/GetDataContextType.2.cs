namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// The <see cref="GetDataContextType"/> class.
    /// </summary>
    internal class GetDataContextType : InMemoryFunction
    {
        internal GetDataContextType()
        {
        }

        internal GetDataContextType(DataContext context)
            : base(context)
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
            MethodCallExpression expression = Expression.Call(
                ((Func<DaldaVia.Data.Environment, string>)GetDataContextTypeInternal).Method,
                this.EnvironmentParameter);
            return expression;
        }

        /// <summary>
        /// Validates this function.
        /// </summary>
        /// <param name="function">The current function instance.</param>
        /// <param name="modelElement">The calling model entity element.</param>
        /// <returns><b>true</b> if validation succeeded; otherwise <b>false</b>.</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // No arguments allowed; the only child is the function name itself.
            if (function.Children.Count != 1)
            {
                return false;
            }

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
            return typeof(string);
        }

        /// <summary>
        /// Determines if this function can be evaluated at parse time.
        /// </summary>
        /// <param name="args">The arguments to check for constancy.</param>
        /// <returns>A flag indicating whether this function can be statically evaluated at parse time.</returns>
        protected internal override bool IsEvaluatable(params object[] args)
        {
            return true;
        }

        private static string GetDataContextTypeInternal(DaldaVia.Data.Environment environment)
        {
            // An environment whose parent context is not a DataContext yields the fixed text
            // instead of an exception.
            DataContext context = environment.ParentContext as DataContext;

            if (context == null)
            {
                return "NotSet";
            }

            // The enum value name is returned as text, so renaming an enum member changes query
            // results.
            return context.DataContextType.ToString();
        }
    }
}
