namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DataModel;

    /// <summary>
    /// Represents FormatDate function
    /// </summary>
    internal class FormatDate : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the FormatDate class
        /// </summary>
        internal FormatDate() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The date is Children[1] and the format Children[2]; Children[0] is the function name
            // token.
            ITree dateVariable = function.Children[1];
            ITree format = function.Children[2];
            // Starts null because the out parameter assigns it; the resulting type is not used
            // afterwards.
            Type expressionType = null;
            Expression dateExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)dateVariable, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            Expression formatExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)format, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);

            // The static helper is resolved through a typed delegate, so renaming or changing its
            // signature breaks at compile time rather than at run time.
            if (dateExpression.Type == typeof(DateTime))
            {
                dateExpression = Expression.Convert(dateExpression, typeof(DateTime?));
            }

            return Expression.Call(((Func<DateTime?, string, string>)FormatDateInternal).Method, dateExpression, formatExpression);
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Exactly the function name plus two arguments are accepted.
            if (function.Children.Count != 3)
            {
                return false;
            }

            Type t1 = ((DaldaViaCommonTree)function.Children[1]).GetClrType();
            Type t2 = ((DaldaViaCommonTree)function.Children[2]).GetClrType();

            // Both DateTime and DateTime? are accepted; the helper takes DateTime?, so
            // non-nullable values are lifted when the call is built.
            if (t1 != typeof(DateTime?) && t1 != typeof(DateTime))
            {
                return false;
            }

            // The format argument must be typed string.
            if (t2 != typeof(string))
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
            // Always string; a null date yields an empty string rather than null.
            return typeof(string);
        }

        /// <summary>
        /// Formats a possibly missing date with the current UI culture; "dd.MM.yyyy" for the fifth
        /// of March 2024 gives "05.03.2024".
        /// </summary>
        private static string FormatDateInternal(DateTime? dateTime, string format)
        {
            // A null date produces an empty string so the caller never receives null from this
            // function.
            if (!dateTime.HasValue)
            {
                return string.Empty;
            }

            return dateTime.Value.ToString(format, CultureInfo.CurrentUICulture);
        }
    }
}
