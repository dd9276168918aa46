namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Text;
    using System.Reflection;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents AddDays function
    /// </summary>
    internal class AddDays : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the AddDays class
        /// </summary>
        internal AddDays() { }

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
      // Children[0] is taken as the function name token, so the date is Children[1] and the day
      // count Children[2]; Validate guarantees exactly these three children.
      Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The out type from the first conversion is overwritten here, so expressionType holds
            // the type of the day count afterwards and is not read again.
            Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The helper is looked up by name as a non-public static; renaming it or making it
            // public makes GetMethod return null and MakeGenericMethod throw.
            MethodInfo info = typeof(DateTimeHelper).GetMethod("Add", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(typeof(double));
            // The actual date arithmetic is handed to the helper as a lambda, so the same helper
            // serves AddDays, AddMonths and AddYears with only the step type differing.
            Expression<Func<DateTime, double, DateTime>> func = (dt, a) => dt.AddDays(a);

            // The date is boxed to object so both DateTime and DateTime? sources fit one
            // signature; the count becomes double, so for example 1.5 adds a day and twelve hours.
            return Expression.Call(null, info, Expression.Convert(left, typeof(object)), Expression.Convert(right, typeof(double)), func);
           
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Only the date argument's type is checked; the count argument is accepted as any type
            // and relies on the conversion to double succeeding when the tree is built.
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
            // Declared nullable even though the lambda returns DateTime, so callers always see
            // DateTime? regardless of the source's nullability.
            return typeof(DateTime?);
        }
    }
}
