/*
 * Translates a call with no arguments into a call to UtcNowInternal, which reads the current UTC
 * time each time the tree is evaluated. It marks the result with Kind Unspecified, like Today and
 * the time-zone converters, and reports it as DateTime? to match them.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// UtcNow returns <see href="https://msdn.microsoft.com/en-us/library/system.datetime.utcnow">DateTime.UtcNow</see> when run
    /// </summary>
    internal class UtcNow : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UtcNow"/> class.
        /// </summary>
        internal UtcNow()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            Func<DateTime?> func = UtcNowInternal;
            MethodInfo mi = func.Method;

            // The clock is read when the call runs, not when the tree is built, so each evaluation
            // gives a new value.
            return Expression.Call(null, mi);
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

        /// <summary>
        /// Gets the current DateTime in UTC
        /// </summary>
        /// <returns>Current DateTime in UTC</returns>
        private static DateTime? UtcNowInternal()
        {
            // SpecifyKind keeps the UTC clock value and only resets the kind, so a later ToLocal
            // treats it as UTC.
            return DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Unspecified);
        }
    }
}
