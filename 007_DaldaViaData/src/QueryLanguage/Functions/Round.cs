/*
 * Validates a call with a number and a decimal-places argument, and translates it into a call to
 * Math.Round with MidpointRounding.AwayFromZero, so a tie such as 2.345 at two places gives 2.35
 * instead of the banker's 2.34. Validate must pass before GetExpressionTree runs, because the tree
 * builder reads child 1 and child 2 without checking them. AwayFromZero does the same rounding by
 * hand on a plain decimal outside any expression tree.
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
    /// Round number
    /// </summary>
    internal class Round : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Round"/> class.
        /// </summary>
        internal Round()
        {
        }

        /// <summary>
        /// Rounds to a given number of decimal places. Rounds away from zero if over 5 or under -5.
        /// </summary>
        /// <param name="d">Decimal to round</param>
        /// <param name="decimals">How many decimals to round to, between 0-28, default 0</param>
        /// <returns>Decimal rounded</returns>
        /// <exception cref="ArgumentException">If <paramref name="decimals"/> is not between 0-28</exception>
        internal static decimal AwayFromZero(decimal d, int decimals = 0)
        {
            // The range 0..28 matches the largest scale a decimal can hold, and it is the same
            // range Validate enforces for the literal.
            if (decimals < 0 || decimals > 28)
            {
                throw new ArgumentException("Round only allows decimals [0, 28].", nameof(decimals));
            }

            // For example, decimals = 2 gives fraction 100, so the fractional part is scaled to
            // whole hundredths before it is truncated.
            decimal fraction = Convert.ToDecimal(Math.Pow(10, decimals));

            // Get the whole number part
            decimal whole = decimal.Truncate(d);
            d -= whole;
            // Only the fractional part is scaled, so d * fraction stays below fraction in
            // magnitude. Trace for 2.35 at one place: whole 2, d 0.35, sign 1, 3.5 + 0.5 = 4.0,
            // truncated to 4, 4 / 10 = 0.4, plus 2 gives 2.4. For -2.35 the sign is -1, -3.5 - 0.5
            // = -4.0, and the result is -2.4. For 2.34, 3.4 + 0.5 = 3.9 truncates to 3 and gives
            // 2.3.
            int sign = Math.Sign(d);

            // d == 0.35, rounds to 0.4, d == -0.35, rounds to -0.4
            return (decimal.Truncate((d * fraction) + (0.5m * sign)) / fraction) + whole;
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(
            AstFunction function,
            ParameterExpression param,
            ModelEntityBase modelEntity)
        {
            // Child 0 is never read as an argument; the arguments start at index 1.
            ITree numbersTree = function.Children[1];
            ITree decimalTree = function.Children[2];

            Type clrType = typeof(decimal?);

            var number = ExpressionTreeTranslator.ConvertToExpressionTree(
                (DaldaViaCommonTree)numbersTree,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out clrType,
                this.IgnorePermissions,
                this.ExpressionParameters);

            var rawDecimalTree = ExpressionTreeTranslator.ConvertToExpressionTree(
                (DaldaViaCommonTree)decimalTree,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out clrType,
                this.IgnorePermissions,
                this.ExpressionParameters);

            // The lookup names the exact overload (decimal, int, MidpointRounding) so that the
            // double and two-argument Round overloads are not picked.
            MethodInfo mi = typeof(Math).GetMethod("Round", BindingFlags.Static | BindingFlags.Public, null, new[] { typeof(decimal), typeof(int), typeof(MidpointRounding) }, null);
            var valueProp = typeof(decimal?).GetMethod("get_Value", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty);

            // The Value getter of Nullable<decimal> is called on the number expression when that
            // expression is typed decimal?; a decimal expression is used as it is. A null number
            // yields null.
            Expression value = number.Type == typeof(decimal?) ? (Expression)Expression.Call(number, valueProp) : number;

            // The decimals expression is converted to int in the tree. Validate has already made
            // sure its text is a whole number from 0 to 28.
            Expression rounded = Expression.Call(
               null,
               mi,
               value,
               Expression.Convert(rawDecimalTree, typeof(int)),
               Expression.Constant(MidpointRounding.AwayFromZero));

            return number.Type == typeof(decimal?)
                ? Expression.Condition(Expression.Property(number, "HasValue"), Expression.Convert(rounded, typeof(decimal?)), Expression.Constant(null, typeof(decimal?)))
                : rounded;
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // A count of three means the function node plus exactly two arguments.
            if (function.Children.Count == 3)
            {
                if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(decimal) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(decimal?))
                {
                    return false;
                }

                if (((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(decimal) && ((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(decimal?))
                {
                    return false;
                }

                int numberOfDecimals = -1;

                // The decimals argument is checked through its node text. Text that does not parse
                // as an int, such as 1.5 or a column reference, is rejected even though its type
                // is decimal.
                if (int.TryParse(function.Children[2].Text, out numberOfDecimals))
                {
                    if (numberOfDecimals < 0 || numberOfDecimals > 28)
                    {
                        // The maximum precision of decimal/System.Math.Round is 28
                        return false;
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(decimal?);
        }
    }
}
