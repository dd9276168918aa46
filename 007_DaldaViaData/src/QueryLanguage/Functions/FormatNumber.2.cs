namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Text;
    using Antlr.Runtime.Tree;
    using DataModel;
    using System.Reflection;

    /// <summary>
    /// Represents FormatNumber function
    /// </summary>
    internal class FormatNumber : AbstractFunction
    {
        /// <summary>
        /// Creates a new instance of the FormatNumber class
        /// </summary>
        internal FormatNumber() { }

        /// <summary>
        /// Returns expression tree which will calculate CLR value represented by function
        /// </summary>
        /// <param name="function">Abstract syntax tree representation of the function which to evaluate</param>
        /// <param name="param">Parameter of the environment object</param>
        /// <param name="modelEntity">Model information to use for name resolution and evaluation</param>
        /// <returns>Expression tree representing CLR representation of the given function</returns>
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The number to format is Children[1] and the format text Children[2]; Children[0] is
            // the function name token.
            ITree sourceParameter = function.Children[1];
            // The raw token text of the format argument is used only to choose between integer and
            // decimal formatting, not as the runtime format string.
            string format = function.Children[2].ToString();
            // This assignment is overwritten by the out parameter of the next call, so
            // GetClrReturnType has no effect on the result.
            Type expressionType = this.GetClrReturnType(function, modelEntity);
            Expression sourceExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)sourceParameter, param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            // The format is compiled as its own expression, so parameters or computed strings are
            // passed through at run time.
            Expression formatExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[2], param, this.EnvironmentParameter, modelEntity, out expressionType, this.IgnorePermissions, this.ExpressionParameters);
            MethodInfo toStringMethod = null;
            Expression convertedSourceExpression = null;

            // Format strings starting with d or x in either case are integer-only in .NET;
            // decimal.ToString would throw for them, so the value is converted to int first.
            if (format.Length > 0 && (char.ToLower(format[0]) == 'd' || char.ToLower(format[0]) == 'x'))
            {
                // Converting to int truncates any fraction, so 12.9 with format "D4" gives "0012".
                convertedSourceExpression = Expression.Convert(sourceExpression, typeof(int));
                toStringMethod = typeof(int).GetMethod("ToString", new Type[] { typeof(string), typeof(IFormatProvider) });
            }
            else
            {
                // All other format texts are checked again at run time; formats like "N2" go through
                // decimal, which keeps the fractional digits.
                convertedSourceExpression = Expression.Convert(sourceExpression, typeof(decimal));
                toStringMethod = typeof(FormatNumber).GetMethod("FormatDecimal", BindingFlags.NonPublic | BindingFlags.Static);
            }

            // The current UI culture decides separators, so 1234.5 with "N2" is "1,234.50" under
            // en-US and "1.234,50" under de-DE.
            Expression callExpression = toStringMethod.IsStatic
                ? Expression.Call(toStringMethod, convertedSourceExpression, formatExpression, Expression.Call(null, FunctionHelper.GetCurrentUICultureMethodInfo()))
                : Expression.Call(convertedSourceExpression, toStringMethod, new Expression[] { formatExpression, Expression.Call(null, FunctionHelper.GetCurrentUICultureMethodInfo()) });
            if (Nullable.GetUnderlyingType(sourceExpression.Type) != null)
            {
                callExpression = Expression.Condition(Expression.Equal(sourceExpression, Expression.Constant(null, sourceExpression.Type)), Expression.Constant(null, typeof(string)), callExpression);
            }
            return callExpression;
        }

        /// <summary>
        /// This method validates the given function and throws an exception, if the function is not valid.
        /// </summary>
        /// <param name="function">function</param>
        /// <param name="modelElement">modelElement</param>
        /// <returns>true if valid</returns>
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Exactly the function name plus two arguments are required.
            if (function.Children.Count != 3)
            {
                return false;
            }

            Type t1 = ((DaldaViaCommonTree)function.Children[1]).GetClrType();
            Type t2 = ((DaldaViaCommonTree)function.Children[2]).GetClrType();

            // Only decimal or decimal? numbers are accepted, which is the only numeric source type
            // this check lets through.
            if (t1 != typeof(decimal?) && t1 != typeof(decimal))
            {
                return false;
            }
            // The format argument must be typed string; a literal or a string-valued expression
            // both pass.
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
            // Always string, even when the source number is null.
            return typeof(string);
        }

        private static string FormatDecimal(decimal value, string format, IFormatProvider provider)
        {
            if (!string.IsNullOrEmpty(format) && (char.ToLower(format[0]) == 'd' || char.ToLower(format[0]) == 'x'))
            {
                return ((int)value).ToString(format, provider);
            }

            return value.ToString(format, provider);
        }
    }
}
