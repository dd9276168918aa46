namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Text;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents Day function
    /// </summary>
    internal class Day : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the Day class
        /// </summary>
        internal Day() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The date is Children[1]; Children[0] is the function name token.
            ITree sourceParameter = function.Children[1];
            // Overwritten by the out parameter below and not read afterwards.
            Type expressionType = typeof(int);
            Expression sourceExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)sourceParameter, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            var mi = typeof(DateTime).GetProperty("Day", typeof(int));
            // The conversion to DateTime throws at run time when a nullable source holds no value.
            return Expression.Property(Expression.Convert(sourceExpression, typeof(DateTime)), mi);
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // No arity or type checks are done here, so misuse surfaces only when the expression
            // tree is built or run.
            return true;
        }

        /// <summary>
        /// Returns a System.Type instance that represents a real representation of the 
        /// used Expressions Function
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns>Type information</returns>
        protected internal override Type GetClrReturnType(params object[] args)
        {
            // The reported type is decimal? while the tree itself produces int.
            return typeof(decimal?);
        }
    }
}
