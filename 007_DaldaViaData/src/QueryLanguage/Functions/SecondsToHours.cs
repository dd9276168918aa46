/*
 * Validates a call with one decimal argument and translates it into a call to
 * DateTimeHelper.SecondsToHours, which turns a count of seconds into decimal hours.
 * GetExpressionTree translates the single argument, lifts it to decimal? when needed, and passes it
 * to the helper. GetClrReturnType reports decimal? to match the helper's delegate signature.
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
    /// Converts a number of seconds to decimals hours
    /// </summary>
    /// <example>4320 seconds is 1.2 hours</example>
    internal class SecondsToHours : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondsToHours"/> class.
        /// </summary>
        internal SecondsToHours()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(
            AstFunction function,
            ParameterExpression param,
            ModelEntityBase modelEntity)
        {
            Type clrType = null;

            Expression numbers = ExpressionTreeTranslator.ConvertToExpressionTree(
                function.Children[1] as DaldaViaCommonTree,
                param,
                this.EnvironmentParameter,
                modelEntity,
                out clrType,
                this.IgnorePermissions,
                this.ExpressionParameters);

            // Taking the MethodInfo from a typed delegate makes the compiler check the decimal? to
            // decimal? signature, so no method has to be looked up by its name.
            Func<decimal?, decimal?> func = DateTimeHelper.SecondsToHours;
            MethodInfo method = func.Method;

            // A decimal argument is converted to decimal? so the call can bind.
            if (numbers.Type != typeof(decimal?))
            {
                numbers = Expression.Convert(numbers, typeof(decimal?));
            }

            return Expression.Call(null, method, numbers);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // Exactly one argument is accepted, in child 1. Both decimal and decimal? are allowed.
            if (function.Children.Count == 2)
            {
                if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(decimal) && ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(decimal?))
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
