/*
 * Query function that truncates a date-time to midnight of the same day. Validate accepts exactly
 * one DateTime or DateTime? argument. GetExpressionTree translates that argument and wraps it in a
 * call to DateInternal, so the truncation happens wherever the expression tree is executed.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Data.SqlTypes;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// Removes the time portion from a datetime value.
    /// </summary>
    internal class Date : AbstractFunction
    {
        internal Date()
        {
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            ITree dateTree = function.Children[1];
            Type expressionClrType = typeof(DateTime?);
            // Children[1] is the argument node; expressionClrType is overwritten by the
            // translator's out value.
            Expression dateExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)dateTree, param, EnvironmentParameter, modelEntity, out expressionClrType, IgnorePermissions, ExpressionParameters);
            return Expression.Call(new Func<DateTime?, DateTime?> (DateInternal).Method, dateExpression);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            if (function.Children.Count != 2 ||
                ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime) && 
                ((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(DateTime?))
            {
                return false;
            }
            return true;
        }

        protected internal override Type GetClrReturnType(params object[] args)
        {
            return typeof(DateTime?);
        }

        /// <summary>
        /// Null passes through unchanged. A value at 14:30 on some day becomes 00:00 of that day,
        /// and the new DateTime has Unspecified kind.
        /// </summary>
        private static DateTime? DateInternal(DateTime? dateTime)
        {
            if (dateTime == null) return null;
            var date = dateTime.Value;
            return new DateTime(date.Year, date.Month, date.Day);
        }
    }
}
