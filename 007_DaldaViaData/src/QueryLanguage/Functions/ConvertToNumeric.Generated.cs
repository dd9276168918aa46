/*
 * Query function that parses text as a decimal and fits it to a precision and scale. Validate
 * accepts either the text argument alone or text plus precision and scale, and it records the
 * evaluated precision and scale. GetExpressionTree emits a call to the matching Convert overload.
 * With no explicit values, precision 28 and scale 0 apply.
 */
using System;
using System.Linq.Expressions;
using System.Data.SqlTypes;
using System.Globalization;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Converts new text information to a numeric type
	/// </summary>
	internal class ConvertToNumeric : AbstractFunction
	{
		public static readonly int DefaultPrecision = 28;
		public static readonly int DefaultScale = 0;
		/// <summary>
		/// Set from the evaluated arguments during Validate; otherwise they hold the defaults.
		/// </summary>
		public int Precision { get; private set; }
		public int Scale { get; private set; }

		internal ConvertToNumeric()
		{
			Precision = DefaultPrecision;
			Scale = DefaultScale;
		}

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			Type childExpressionType = null;
			// Children[1] is the first argument; a Count of 2 means the text argument alone.
			var argument = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, EnvironmentParameter, modelEntity, out childExpressionType, this.IgnorePermissions);
			if (function.Children.Count == 2)
			{
				return Expression.Call(new Func<string, decimal?>(Convert).Method, argument);
			}
			else
			{
				// Precision and scale go in as expressions, so Convert receives their evaluated
				// values at run time.
				var precision = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[2], param, EnvironmentParameter, modelEntity, out childExpressionType, this.IgnorePermissions);
				var scale = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[3], param, EnvironmentParameter, modelEntity, out childExpressionType, this.IgnorePermissions);
				return Expression.Call(new Func<string, decimal?, decimal?, decimal?>(Convert).Method, argument, Expression.Convert(precision, typeof(decimal?)), Expression.Convert(scale, typeof(decimal?)));
			}
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(decimal?);
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Two or four children only, since precision and scale must be given together.
			if (function.Children.Count != 2 && function.Children.Count != 4)
				return false;
			if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string))
				return false;
			if (function.Children.Count >= 4)
			{
				DaldaViaCommonTree t3 = (DaldaViaCommonTree)function.Children[2];
				DaldaViaCommonTree t4 = (DaldaViaCommonTree)function.Children[3];
				if (!(typeof(decimal?).IsAssignableFrom(t3.GetClrType())) || !(typeof(decimal?).IsAssignableFrom(t4.GetClrType())))
					return false;
				Precision = System.Convert.ToInt32(ExpressionCompiler.EvaluateExpression(t3, modelElement, true));
				Scale = System.Convert.ToInt32(ExpressionCompiler.EvaluateExpression(t4, modelElement, true));
			}
			return true;
		}

		static decimal? Convert(string text, decimal? precision, decimal? scale)
		{
			decimal d;
			// Parsing uses the invariant culture with NumberStyles.Number, so "1,234.5" reads as
			// 1234.5. When parsing fails, d stays zero.
			decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out d);
			if (precision == null)
				precision = DefaultPrecision;
			if (scale == null)
				scale = DefaultScale;
			// SqlDecimal.ConvertToPrecScale reshapes the value to the requested precision and
			// scale; with scale 0 the result has no fractional digits.
			return SqlDecimal.ConvertToPrecScale(d, System.Convert.ToInt32(precision.Value), System.Convert.ToInt32(scale.Value)).Value;
		}

		static decimal? Convert(string text)
		{
			return Convert(text, DefaultPrecision, DefaultScale);
		}

    }
}
