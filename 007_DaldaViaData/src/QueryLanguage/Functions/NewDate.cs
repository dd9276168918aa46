/*
 * Builds a date at midnight from year, month and day arguments. Validate requires three decimal or
 * nullable decimal arguments; GetExpressionTree translates each one and passes them, converted to
 * int, to the DateTime constructor.
 */
using System;
using System.Text;
using System.Linq.Expressions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class NewDate : AbstractFunction
	{
		internal NewDate()
		{ }

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			ITree yearTree = function.Children[1];
			ITree monthTree = function.Children[2];
			ITree dayTree = function.Children[3];


			Type dynamicType = typeof(decimal?);
			Expression year = ExpressionTreeTranslator.ConvertToExpressionTree(yearTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			Expression month = ExpressionTreeTranslator.ConvertToExpressionTree(monthTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			Expression day = ExpressionTreeTranslator.ConvertToExpressionTree(dayTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);

			// Converting decimal to int truncates toward zero, so 2024.9 becomes 2024. A null
			// argument makes the conversion throw, and an impossible date such as month 13 or 30
			// February makes the constructor throw ArgumentOutOfRangeException.
			return Expression.New(typeof(DateTime).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int) }), Expression.Convert(year, typeof(int)), Expression.Convert(month, typeof(int)), Expression.Convert(day, typeof(int)));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Exactly four children: child 0 plus three arguments, each typed decimal or decimal?;
			// any other type rejects the call.
			if (function.Children.Count != 4 || ((function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(decimal) && (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(decimal?))
				|| ((function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(decimal) && (function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(decimal?))
				|| ((function.Children[3] as DaldaViaCommonTree).GetClrType() != typeof(decimal) && (function.Children[3] as DaldaViaCommonTree).GetClrType() != typeof(decimal?)))
				return false;

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}
	}
}
