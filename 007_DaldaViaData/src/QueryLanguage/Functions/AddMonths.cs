namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents AddMonths function
    /// </summary>
    internal class AddMonths : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the AddMonths class
        /// </summary>
        internal AddMonths() { }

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
      // Children[1] is the date and Children[2] the month count; Children[0] is the function name
      // token.
      Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // This second call overwrites expressionType with the count's type; the value is not
            // used after this point.
            Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The same non-public generic helper as AddDays, closed over int because
            // DateTime.AddMonths takes an int.
            MethodInfo info = typeof(DateTimeHelper).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(int));
            // AddMonths clamps to the last valid day, so Jan 31 plus 1 month gives Feb 28, or Feb
            // 29 in a leap year.
            Expression<Func<DateTime, int, DateTime>> func = (dt, a) => dt.AddMonths(a);

            // The count is converted to int; a decimal argument such as 1.7 is truncated toward
            // zero by the conversion, so it becomes 1.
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
            // Requires the name plus two arguments and a date-typed first argument; the month
            // count's type is not checked.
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
            // Always reports DateTime? to the type checker, independent of whether the input was
            // nullable.
            return typeof(DateTime?);
        }
    }
}
