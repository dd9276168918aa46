/*
 * Converts a date and time from UTC to the local time zone by reusing ToUtc's validation, its
 * return type and its shared tree builder with a different converter. Only the converter that the
 * inherited GetExpressionTree overload calls is changed.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Converts a datetime in UTC to the timezone of the context
    /// </summary>
    internal class ToLocal : ToUtc
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToLocal"/> class.
        /// </summary>
        internal ToLocal()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            // Passing the method group as Func<DateTime?, DateTime?> lets the base class take its
            // MethodInfo for the call.
            return this.GetExpressionTree(function, param, modelEntity, ConvertToLocal);
        }

        /// <summary>
        /// Sets the timezone of the <paramref name="dateTimeToConvert"/> variable to the timezone of the context.
        /// </summary>
        /// <param name="dateTimeToConvert">Datetime to be converted</param>
        /// <returns>A converted Datetime</returns>
        private static DateTime? ConvertToLocal(DateTime? dateTimeToConvert)
        {
            if (dateTimeToConvert.HasValue)
            {
                // ToLocalTime treats a value of Kind Unspecified as UTC. Resetting the kind
                // afterwards means that applying ToUtc to the result treats it as local again, so
                // ToUtc(ToLocal(x)) gives back x except around daylight-saving changes.
                DateTime local = DateTime.SpecifyKind(dateTimeToConvert.Value.ToLocalTime(), DateTimeKind.Unspecified);
                return local;
            }

            // A null input gives null, so missing dates pass through instead of throwing.
            return null;
        }
    }
}
