/*
 * Rounds a date and time to the nearest multiple of a minute step within its hour, for example to
 * quarter hours, and drops the seconds. GetExpressionTree translates the date argument and binds
 * it to the static Round method. The step is read once from the literal's text when the tree is
 * built, so it is fixed in the tree as a constant. Validate requires a date or nullable date
 * followed by a decimal.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Rounds minutes in DateTime
    /// </summary>
    internal class RoundDateTime : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoundDateTime"/> class.
        /// </summary>
        internal RoundDateTime()
        {
        }

        /// <summary>
        /// Rounds minutes in a DateTime to closest for instance 15 minutes.
        /// </summary>
        /// <param name="input">DateTime to round</param>
        /// <param name="minutes">Number of minutes to round to, must be between 0-60</param>
        /// <returns>A new DateTime</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="minutes"/> is smaller/equals to 0 or more than 60</exception>
        /// <exception cref="InvalidCastException"><paramref name="input"/> is not a castable to DateTime</exception>
        public static DateTime Round(DateTime? input, decimal minutes)
        {
            // A step of zero would divide by zero below. Steps over 60 are rejected, so a step
            // never spans more than one hour.
            if (minutes <= 0 || minutes > 60)
            {
                throw new ArgumentOutOfRangeException(nameof(minutes), minutes, "Minutes must be greater than 0 and smaller than or equals to 60.");
            }

            // Trace with step 15: 10:38 gives 38 / 15 = 2.53, which rounds to 3, so 45 and the
            // result is 10:45. 10:53 gives 3.53, which rounds to 4, so 60 minutes. A tie rounds
            // up: with step 10, 10:05 gives 0.5, which rounds to 1, so 10:10. A null input throws
            // InvalidOperationException at Value.
            decimal roundedMinutes = Math.Round(input.Value.Minute / minutes, MidpointRounding.AwayFromZero) * minutes;
            // The time is rebuilt from the top of the hour, so seconds and milliseconds are lost.
            // AddMinutes carries 60 minutes into the next hour, so 10:53 becomes 11:00, and 23:53
            // moves to the next day. The result has Kind Unspecified.
            return new DateTime(input.Value.Year, input.Value.Month, input.Value.Day, input.Value.Hour, 0, 0).AddMinutes(Convert.ToInt32(roundedMinutes));
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Type clrType = typeof(DateTime);

            var dateExpNode = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out clrType, this.IgnorePermissions, this.ExpressionParameters);

            // The step is not translated as an expression. It is turned into a CLR value from the
            // node text and token type, so only a literal gives a usable constant here.
            object minutes = AstLiteral.CreateClrValue(function.Children[2].Text, function.Children[2].Type);

            Func<DateTime?, decimal, DateTime> func = Round;

            // The constant is typed by the runtime type of the boxed value, which has to be
            // decimal to match the decimal parameter of Round.
            Expression dateArg = dateExpNode.Type == typeof(DateTime) ? Expression.Convert(dateExpNode, typeof(DateTime?)) : (Expression)dateExpNode;
            return Expression.Call(null, func.Method, dateArg, Expression.Constant(minutes));
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 3)
            {
                return false;
            }

            if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime?))
            {
                return false;
            }

            // Unlike the date argument, the step has to be exactly decimal; a decimal? step is
            // rejected.
            if (((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(decimal))
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }
    }
}
