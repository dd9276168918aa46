/*
 * Translates a call with no arguments into DateTime.Today, read when the tree is evaluated and not
 * when it is built. The result is relabelled with Kind Unspecified.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Returns todays date
    /// </summary>
    internal class Today : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Today"/> class.
        /// </summary>
        internal Today()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // The static getter is looked up by its name, get_Today, because Expression.Call needs
            // a MethodInfo and not a property.
            var todayInfo = typeof(DateTime).GetMethod("get_Today", BindingFlags.Static | BindingFlags.Public);
            var specifyKind = typeof(DateTime).GetMethod("SpecifyKind", BindingFlags.Static | BindingFlags.Public);

            // DateTime.Today comes back with Kind Local. SpecifyKind keeps the clock value and
            // only resets the kind to Unspecified, the same kind the other date functions here
            // return.
            return Expression.Call(null, specifyKind, Expression.Call(null, todayInfo), Expression.Constant(DateTimeKind.Unspecified));
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            // A count of one means the function node only, with no arguments.
            if (function.Children.Count != 1)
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

        /// <inheritdoc />
        protected internal override bool IsEvaluatable(params object[] args)
        {
            return true;
        }
    }
}
