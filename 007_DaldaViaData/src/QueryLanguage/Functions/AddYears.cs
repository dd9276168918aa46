namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents AddYears function
    /// </summary>
    internal class AddYears : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the AddYears class
        /// </summary>
        internal AddYears() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // Convert first parameter into one or more expression trees
      Type expressionType = typeof(DateTime);
      // The date is Children[1] and the year count Children[2]; Validate ensures exactly three
      // children.
      Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The out type from this call replaces the one from the previous line and is not read
            // afterwards.
            Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The shared non-public helper is closed over int to match DateTime.AddYears.
            MethodInfo info = typeof(DateTimeHelper).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(int));
            // AddYears turns Feb 29 into Feb 28 when the target year is not a leap year, for
            // example Feb 29 2024 plus 1 gives Feb 28 2025.
            Expression<Func<DateTime, int, DateTime>> func = (dt, a) => dt.AddYears(a);

            // The year count is converted to int before the call; the date is boxed so nullable
            // and non-nullable sources share the helper signature.
            return Expression.Call(null, info, Expression.Convert(left, typeof(object)), Expression.Convert(right, typeof(int)), func);
           
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Only arity and the date argument's type are checked here.
            if (function.Children.Count != 3 || (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime?)))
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
            // Result type is always DateTime? for the query type system.
            return typeof(DateTime?);
        }
    }
}
