/*
 * Rounds a date's minutes to the nearest multiple of a step. GetExpressionTree reads the step from
 * the literal text of the second argument and calls the static Round with the translated date;
 * Validate requires a DateTime or DateTime? and a decimal step.
 */
using System;
using System.Linq.Expressions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Reflection;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class RoundDateTime : AbstractFunction
	{
		internal RoundDateTime()
		{ }

		public static DateTime Round(DateTime? input, decimal minutes)
		{
			// The step must lie in (0, 60]; the date must have a value, since Value is read
			// without a check.
			if (minutes <= decimal.Zero || minutes > 60)
				throw new ArgumentOutOfRangeException("minutes", minutes, "Minutes must be greater than 0 and smaller than or equals to 60.");

			decimal roundedMinute;
			// Midpoints round up: with a 15-minute step, 10:37 gives 37/15 ≈ 2.47, so 30 and
			// 10:30; 10:53 gives ≈ 3.53, so 60, and AddMinutes carries it to 11:00. Seconds are
			// dropped.
			roundedMinute = Math.Round(input.Value.Minute / minutes, MidpointRounding.AwayFromZero) * minutes;

			var tempDateTime = new DateTime(input.Value.Year, input.Value.Month, input.Value.Day, input.Value.Hour, 0, 0);
			return tempDateTime.AddMinutes(Convert.ToInt32(roundedMinute));
		}

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			Type colType = typeof(DateTime);

			Expression input = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out colType, IgnorePermissions, ExpressionParameters);
			// The step is a constant built from the literal, not a translated expression.
			object minutes = AstLiteral.CreateClrValue(function.Children[2].Text, function.Children[2].Type);
			MethodInfo method = new Func<DateTime?, decimal, DateTime>(Round).Method;

			return Expression.Call(null, method, Expression.Convert(input, typeof(DateTime?)), Expression.Constant(minutes));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 3
				|| ((function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime) && (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(DateTime?))
				|| (function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(decimal))
				return false;

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}
	}
}
