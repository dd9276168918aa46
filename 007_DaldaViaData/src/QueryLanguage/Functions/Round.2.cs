/*
 * Rounds a decimal argument to a given number of places, with halves going away from zero. The
 * expression tree calls Math.Round with MidpointRounding.AwayFromZero on the argument's value,
 * guarded so that a null stays null. Validate insists that the place count is an integer literal
 * from 0 to 28, and AwayFromZero offers the same rounding as a plain static method.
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
	internal class Round : AbstractFunction
	{
		internal Round()
		{ }

		/// <summary>
		/// Splits off the whole part, scales the fraction, adds half a unit with the fraction's
		/// sign and truncates: 2.345 with 2 places gives 0.345, then 34.5 + 0.5 = 35, then 0.35 + 2
		/// = 2.35; -2.345 gives -2.35.
		/// </summary>
		internal static decimal AwayFromZero(decimal d, int decimals = 0)
		{
			if (decimals < 0 || decimals > 28)
				throw new ArgumentException("Round only allows decimals [0, 28].", nameof(decimals));

			decimal enlargingFactor = Convert.ToDecimal(Math.Pow(10, decimals));
			decimal wholeNumber = decimal.Truncate(d);
			d -= wholeNumber;
			int signOfD = Math.Sign(d);
			// new decimal(5, 0, 0, false, 1) is 0.5, the low value 5 at scale 1.
			return decimal.Truncate(d * enlargingFactor + new decimal(5, 0, 0, false, 1) * signOfD) / enlargingFactor + wholeNumber;
		}

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			ITree decimalTree = function.Children[1];
			ITree decimalsTree = function.Children[2];

			Type dynamicType = typeof(decimal?);
			Expression nullableDecimal = ExpressionTreeTranslator.ConvertToExpressionTree(decimalTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);
			Expression decimals = ExpressionTreeTranslator.ConvertToExpressionTree(decimalsTree as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out dynamicType, IgnorePermissions, ExpressionParameters);

			// Selects the decimal, int, MidpointRounding overload so rounding stays in decimal
			// without going through double.
			MethodInfo method = typeof(Math).GetMethod("Round", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(decimal), typeof(int), typeof(MidpointRounding) }, null);
			MethodInfo getValue = typeof(decimal?).GetMethod("get_Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			// Value is only read when the argument has a value; a null argument yields null.
			MethodCallExpression decimalVal = Expression.Call(nullableDecimal, getValue);
			// NOTE: This is not mathematically correct, but complies with .NET Framework
			return Expression.Condition(Expression.Property(nullableDecimal, "HasValue"),
				Expression.Convert(Expression.Call(null, method, decimalVal, Expression.Convert(decimals, typeof(int)), Expression.Constant(MidpointRounding.AwayFromZero)), typeof(decimal?)),
				Expression.Constant(null, typeof(decimal?)));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 3 || ((function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(decimal) && (function.Children[1] as DaldaViaCommonTree).GetClrType() != typeof(decimal?))
				|| ((function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(decimal) && (function.Children[2] as DaldaViaCommonTree).GetClrType() != typeof(decimal?)))
				return false;

			int decimals = -1;
			// The place count is read from the node's text, so only an integer literal passes; a
			// value like 2.5 is rejected, as is one outside 0 to 28, the range Math.Round accepts
			// for decimal.
			if (int.TryParse(function.Children[2].Text, out decimals))
			{
				if (decimals < 0 || decimals > 28)
					return false;
			}
			else
				return false;

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(decimal?);
		}
	}
}
