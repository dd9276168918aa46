/*
 * Validates a call with three arguments and translates it into a call to the private GetSubstring,
 * which takes a 1-based start position and passes the third argument on as the length for
 * string.Substring. Both numbers are boxed to object in the tree, so decimal and decimal?
 * arguments arrive at GetSubstring the same way.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Substring calculation
    /// </summary>
    internal class Substring : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Substring"/> class.
        /// </summary>
        internal Substring()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            ITree inputTree = function.Children[1];
            Type clrType = typeof(string);
            // The translation order is start, third argument, then input, and every call
            // overwrites clrType through its out parameter.
            var startIndex = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out clrType, this.IgnorePermissions, this.ExpressionParameters);
            var endIndex = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[3] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out clrType, this.IgnorePermissions, this.ExpressionParameters);
            var inputNode = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)inputTree, param, this.EnvironmentParameter, modelEntity, out clrType, this.IgnorePermissions, this.ExpressionParameters);

            MethodInfo mi = typeof(Substring).GetMethod(nameof(GetSubstring), BindingFlags.Static | BindingFlags.NonPublic);

            // Converting to object boxes a decimal? as either a boxed decimal or null, which is
            // what the null checks in GetSubstring test for.
            return Expression.Call(null, mi, inputNode, Expression.Convert(startIndex, typeof(object)), Expression.Convert(endIndex, typeof(object)));
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Only the count is checked, meaning the function node plus three arguments. The
            // argument types are not checked here.
            if (function.Children.Count != 4)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(string);
        }

        /// <summary>
        /// Throws ArgumentException if either number is null. A non-null value that is not a
        /// decimal fails the cast with InvalidCastException.
        /// </summary>
        private static string GetSubstring(string input, object startIndex, object endIndex)
        {
            if (startIndex != null && endIndex != null)
            {
                // A boxed decimal unboxes through as decimal?, so the HasValue branch handles the
                // usual case.
                decimal? start = startIndex as decimal?;
                decimal? end = endIndex as decimal?;

                decimal parsedStartIndex = decimal.MinusOne;
                decimal parsedEndIndex = decimal.MinusOne;

                if (start.HasValue)
                {
                    parsedStartIndex = start.Value;
                }
                else
                {
                    parsedStartIndex = (decimal)startIndex;
                }

                if (end.HasValue)
                {
                    parsedEndIndex = end.Value;
                }
                else
                {
                    parsedEndIndex = (decimal)endIndex;
                }

                // The start is shifted from 1-based to 0-based, and the third value is passed as
                // the length. For example, "Hello" with 2 and 3 gives Substring(1, 3), which is
                // "ell". Convert.ToInt32 rounds half to even, so 2.5 becomes 2. Positions outside
                // the string throw ArgumentOutOfRangeException, and a null input throws
                // NullReferenceException.
                return input.Substring(Convert.ToInt32(parsedStartIndex) - 1, Convert.ToInt32(parsedEndIndex));
            }
            else
            {
                throw new ArgumentException("'startIndex' and 'endIndex' must not be null");
            }
        }
    }
}
