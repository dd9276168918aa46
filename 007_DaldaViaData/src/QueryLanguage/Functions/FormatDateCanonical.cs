/*
 * Implements a query-language function that renders a date in its invariant sortable form, as the
 * date alone or as date and time. Validate requires a DateTime or DateTime? first argument and
 * allows an optional bool literal second argument, which it also stores in RenderTime.
 * GetExpressionTree builds a call to the static Format method and passes false when the second
 * argument is missing.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
	using System;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using Antlr.Runtime;
	using DaldaVia.Data.DataModel;

	internal class FormatDateCanonical : AbstractFunction
	{
		private bool renderTime;

		internal FormatDateCanonical()
			: base()
		{ }

		public bool RenderTime
		{
			get { return this.renderTime; }
			set { this.renderTime = value; }
		}

		public static string Format(DateTime? dateTime, bool? renderTime = null)
		{
			if (!dateTime.HasValue)
			{
				throw new ArgumentNullException("dateTime", "FormatDateCanonical requires a non-null DateTime argument.");
			}
			// The invariant "s" form is yyyy-MM-ddTHH:mm:ss, so splitting at T yields the date
			// part and the time part.
			var extended = dateTime.Value.ToString("s", CultureInfo.InvariantCulture).Split('T');
			// A null or false flag returns only yyyy-MM-dd; true joins both parts with a space,
			// giving yyyy-MM-dd HH:mm:ss.
			if (!renderTime.HasValue || !renderTime.Value)
			{
				return extended[0];
			}
			return extended[0] + " " + extended[1];
		}

		#region abstract implementation

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			Type innerType = null;
			Expression exp1 = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out innerType, this.IgnorePermissions, this.ExpressionParameters);
			Expression exp2 = null;
			if (function.Children.Count > 2)
			{
				exp2 = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, this.EnvironmentParameter, modelEntity, out innerType, this.IgnorePermissions, this.ExpressionParameters);
			}
			else
			{
				// Without a second argument the flag is false, so only the date is rendered.
				exp2 = Expression.Constant(false, typeof(bool?));
			}
			// Taking the method from a delegate of the exact signature selects Format without a
			// name lookup.
			var method = new Func<DateTime?, bool?, string>(Format).Method;
			// Both arguments are converted to nullable types so that non-nullable DateTime and
			// bool expressions match Format's parameters.
			return Expression.Call(null, method, Expression.Convert(exp1, typeof(DateTime?)), Expression.Convert(exp2, typeof(bool?)));
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Child 0 is the function name, so fewer than two children means the date argument is
			// absent.
			if (function.Children.Count < 2)
			{
				return false;
			}

			var child = function.Children[1];
			var childType = ((DaldaViaCommonTree)child).GetClrType();

			if (childType != typeof(DateTime?) && childType != typeof(DateTime))
			{
				return false;
			}

			if (function.Children.Count > 2)
			{
				var child2 = function.Children[2];
				var childType2 = ((DaldaViaCommonTree)child2).GetClrType();

				if (childType2 != typeof(bool))
				{
					return false;
				}

				// Parses the node text, so only a literal is accepted.
				bool renderTime;
				if (!bool.TryParse(function.Children[2].ToString(), out renderTime))
				{
					return false;
				}
				this.RenderTime = renderTime;
			}

			return true;
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(string);
		}

		#endregion
	}
}
