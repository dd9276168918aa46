namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents FirstOfMonth function
    /// </summary>
    internal class FirstOfMonth : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the FirstOfMonth class
        /// </summary>
        internal FirstOfMonth() { }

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
      Type expressionType = typeof(DateTime?);
      // The out parameter reports whether the source is nullable, which decides the unwrapping
      // below.
      Expression sourceParameter = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            MethodInfo getValue = typeof(DateTime?).GetMethod("get_Value", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            MethodInfo getYear = typeof(DateTime).GetMethod("get_Year", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
            MethodInfo getMonth = typeof(DateTime).GetMethod("get_Month", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);
           

            // A DateTime? source is unwrapped with Value, which throws at run time when it is
            // null.
            if (expressionType.IsNullableType())
            {
                sourceParameter = Expression.Call(sourceParameter, getValue);
            }
            
            // Builds a new date on day 1 of the same year and month, dropping the time, so 17 Mar
            // 2024 14:30 becomes 1 Mar 2024 00:00.
            return Expression.New(typeof(DateTime).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int) }), Expression.Call(sourceParameter, getYear), Expression.Call(sourceParameter, getMonth), Expression.Constant(1));
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Exactly one date-typed argument is required.
            if (function.Children.Count != 2 || (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime?) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime)))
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
            // Declared DateTime? although the constructed value is never null.
            return typeof(DateTime?);
        }
    }
}
