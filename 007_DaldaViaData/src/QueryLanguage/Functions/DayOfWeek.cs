using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reflection;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Function that returns the day of week from a date
	/// </summary>
	internal class DayOfWeek : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DayOfWeek"/> class 
		/// </summary>
		internal DayOfWeek() { }

		/// <summary>
		/// Function that returns the day of week from a date
		/// </summary>
		/// <param name="dateTime">DateTime.</param>
		/// <returns>Integer indicating the day of week</returns>
		[ExcludeFromCodeCoverage]
		public static decimal? GetDayOfWeek(DateTime? dateTime)
		{
			if (!dateTime.HasValue) return null;
			// System.DayOfWeek numbers Sunday as 0 through Saturday as 6, independent of culture.
			// For example, a Monday yields 1.
			return (int)dateTime.Value.DayOfWeek;
		}

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// Children[1] is the date argument. Validate does not check the count or type, so a
			// missing argument throws here.
			var inputTree = function.Children[1];
			// The out parameter overwrites this value, which is otherwise unused.
			var resultType = typeof(System.Int32);
			var functionEntryPoint = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)inputTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);

			MethodInfo method = new Func<DateTime?, decimal?>(GetDayOfWeek).Method;
			// The argument expression must be typed DateTime?; a plain DateTime expression would
			// not match this method's signature.
			MethodCallExpression callExpression = Expression.Call(null, method, new[] { functionEntryPoint });
			return callExpression;
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			return true;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Decimal type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(decimal?);
		}
	}
}
