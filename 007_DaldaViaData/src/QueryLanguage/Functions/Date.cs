/*
 * Truncates a date argument to midnight of the same day. GetExpressionTree converts the translated
 * argument to DateTime? and calls DateInternal, so a missing date yields null instead of throwing.
 */
using System;
using System.Linq.Expressions;
using Antlr.Runtime.Tree;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class Date : AbstractFunction
	{
		internal Date()
		{ }

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			ITree dateTimeTree = function.Children[1];

			Type dynamicType = typeof(DateTime?);
			Expression dateTime = ExpressionTreeTranslator.ConvertToExpressionTree(dateTimeTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			return Expression.Call(new Func<DateTime?, DateTime?>(DateInternal).Method, Expression.Convert(dateTime, typeof(DateTime?)));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Needs exactly one argument after child 0, typed DateTime or DateTime?.
			if (function.Children.Count != 2 || (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime) && (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime?))
				return false;
			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}

		private static DateTime? DateInternal(DateTime? dateTime)
		{
			if (!dateTime.HasValue)
				return null;

			DateTime dt = dateTime.Value;
			// Rebuilds the value from year, month and day, dropping the time: 14:30 on 5 March
			// 2024 becomes 00:00 that day, and the Kind of the result is Unspecified.
			return new DateTime(dt.Year, dt.Month, dt.Day);
		}
	}
}
