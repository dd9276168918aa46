namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Text;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents IsNullorEmpty function
    /// </summary>
    internal class IsNullOrEmpty : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the IsNullorEmpty class
        /// </summary>
        internal IsNullOrEmpty() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The single argument is Children[1]; Children[0] is the function name token.
            ITree parameter = function.Children[1];
            // This value is overwritten by the out parameter and not read afterwards.
            Type expressionType = typeof(bool?);
            Expression expression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)parameter, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);

            // The argument is converted to string so a null-typed literal also compiles into the
            // call.
            return Expression.Call(typeof(string).GetMethod("IsNullOrEmpty", new Type[] { typeof(string) }), Expression.Convert(expression, typeof(string)));
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Exactly the function name plus one argument is required.
            if (function.Children.Count != 2)
            {
                return false;
            }

            Type type = ((DaldaViaCommonTree)function.Children[1]).GetClrType();

            // A null type is allowed so that a bare null literal passes; any other non-string type
            // is rejected.
            if (type != typeof(string) && type != null)
            {
                return false;
            }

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
            // Reported as bool? for the query type system, although string.IsNullOrEmpty yields a
            // plain bool.
            return typeof(bool?);
        }
    }
}
