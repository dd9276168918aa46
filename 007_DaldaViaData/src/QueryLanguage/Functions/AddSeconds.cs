/*
 * Builds an expression that adds a number of seconds to a date argument of a query function call.
 * GetExpressionTree translates both arguments and routes them through DateTimeHelper.Add with a
 * lambda that calls DateTime.AddSeconds, while Validate checks the argument count and the date
 * type.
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
	internal class AddSeconds : AbstractFunction
	{
		internal AddSeconds()
		{ }

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			Type dynamicType = typeof(DateTime);
			Expression dt = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			Expression s = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			// Closes the generic helper over double so its functor parameter matches the lambda
			// below; the helper is looked up as a static non-public method.
			MethodInfo method = typeof(DateTimeHelper).GetMethod("Add", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(typeof(double));
			Expression<Func<DateTime, double, DateTime>> addSecond = (date, seconds) => date.AddSeconds(seconds);
			// The date is boxed to object so a DateTime and a DateTime? reach the same helper;
			// seconds are converted to double, so a fraction such as 1.5 is kept.
			return Expression.Call(null, method, Expression.Convert(dt, typeof(object)), Expression.Convert(s, typeof(double)), addSecond);
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 3 || (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime) && (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime?))
				return false;
			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}
	}
}
