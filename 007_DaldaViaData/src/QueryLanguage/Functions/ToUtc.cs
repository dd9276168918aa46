/*
 * Converts a local date and time to UTC. It also supplies the validation, the return type and a
 * protected tree builder that ToLocal reuses with its own converter. The builder translates the
 * single date argument and wraps it in a call to whichever static DateTime? to DateTime? converter
 * it is given. Both converters pass null through and reset the result's kind to Unspecified, so a
 * date converted one way can be converted back.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Linq.Expressions;
    using Antlr.Runtime.Tree;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Converts a DateTime to a datetime with timezone UTC
    /// </summary>
    internal class ToUtc : AbstractFunction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToUtc"/> class.
        /// </summary>
        internal ToUtc()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            return this.GetExpressionTree(function, param, modelEntity, ConvertToUtc);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2)
            {
                return false;
            }

            // Using as and then dereferencing means a child that is not a DaldaViaCommonTree
            // throws NullReferenceException instead of returning false.
            Type parameterType = (function.Children[1] as DaldaViaCommonTree).GetClrType();
            if (parameterType != typeof(DateTime) && parameterType != typeof(DateTime?))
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

        /// <summary>
        /// Generated expression tree using the given converter
        /// </summary>
        /// <param name="function">Current Function</param>
        /// <param name="param">Expression parameter</param>
        /// <param name="modelEntity">Model entity</param>
        /// <param name="converter">Converter function</param>
        /// <returns>An expression tree</returns>
        protected Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity, Func<DateTime?, DateTime?> converter)
        {
            Type parameterType = typeof(DateTime?);
            // The argument expression is converted to DateTime? to bind to the converter's
            // parameter.
            var functionNode = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out parameterType, this.IgnorePermissions, this.ExpressionParameters);
            // The converter has to be a static method, because the call is built with a null
            // instance.
            return Expression.Call(null, converter.Method, Expression.Convert(functionNode, typeof(DateTime?)));
        }

        /// <summary>
        /// Sets the kind of the <paramref name="dateTimeToConvert"/> variable to UTC.
        /// </summary>
        /// <param name="dateTimeToConvert">Datetime to be converted</param>
        /// <returns>A converted Datetime</returns>
        private static DateTime? ConvertToUtc(DateTime? dateTimeToConvert)
        {
            if (dateTimeToConvert.HasValue)
            {
                // ToUniversalTime treats a value of Kind Unspecified as local time. For example,
                // 10:00 in a zone one hour ahead of UTC becomes 09:00. The kind is then reset to
                // Unspecified.
                DateTime utc = DateTime.SpecifyKind(dateTimeToConvert.Value.ToUniversalTime(), DateTimeKind.Unspecified);
                return utc;
            }

            return null;
        }
    }
}
