using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Function that returns the ISO Week from a date
	/// </summary>
	internal class IsoWeek : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IsoWeek"/> class 
		/// </summary>
		internal IsoWeek() { }

		/// <summary>
		/// Calculates the ISO8601 week of year 
		/// </summary>
		/// <remarks>Taken from http://stackoverflow.com/questions/11154673/get-the-correct-week-number-of-a-given-date </remarks>
		/// <param name="time">Datetime</param>
		/// <returns>Integer indicating the week number</returns>
		[ExcludeFromCodeCoverage]
		public static int GetIso8601WeekOfYear(DateTime time)
		{
			Calendar calendar = CultureInfo.InvariantCulture.Calendar;
			System.DayOfWeek day = calendar.GetDayOfWeek(time);
			// Monday to Wednesday share their ISO week with the following Thursday. Shifting three
			// days moves them onto Thursday to Saturday, where FirstFourDayWeek agrees with ISO.
			// For example, a Monday on 31 December becomes 3 January and so counts as week 1.
			if (day >= System.DayOfWeek.Monday && day <= System.DayOfWeek.Wednesday)
			{
				time = time.AddDays(3);
			}

			// Return the week of our adjusted day
			int weeknumber = calendar.GetWeekOfYear(
				time,
				CalendarWeekRule.FirstFourDayWeek, System.DayOfWeek.Monday);
			// Without the shift, late-December days could report week 53 where ISO says week 1.
			return weeknumber;
		}

		/// <summary>
		/// Function that returns the ISO Week from a date
		/// </summary>
		/// <param name="input">Date to get the week from</param>
		/// <returns>Integer indicating the week </returns>
		[ExcludeFromCodeCoverage]
		public static decimal? IsoWeekFunction(DateTime? input)
		{
			if (!input.HasValue) return null;
			// The int week number is widened to decimal to fit the declared decimal? result type.
			return GetIso8601WeekOfYear(input.Value);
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
			var inputTree = function.Children[1];
			var resultType = typeof(System.Int32);
			var functionEntryPoint = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)inputTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);

			MethodInfo method = new Func<DateTime?, decimal?>(IsoWeekFunction).Method;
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
