/*
 * Computes the end of the day, week or month that contains a date argument. Validate reads the
 * interval type and an optional first day of week from constant arguments and stores them on the
 * instance. GetExpressionTree calls Validate first so those properties match the function being
 * translated, then builds a null-guarded expression for the chosen interval. A static switch can
 * turn off evaluation for every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System.Reflection;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class LastOfInterval : AbstractFunction
	{
		internal LastOfInterval()
		{ }

		/// <summary>
		/// Set only by Validate; its value reflects the last function validated by this instance.
		/// </summary>
		public TimeIntervalType IntervalType { get; private set; }
		/// <summary>
		/// Stays at its prior value when no fourth argument is given, Sunday on a fresh instance
		/// since that is the enum's zero value.
		/// </summary>
		public System.DayOfWeek FirstDayOfWeek { get; private set; }

		public int GetFirstDayOfWeekOffset
		{
			get
			{
				// Maps each DayOfWeek to its offset from Sunday, 0 to 6; a value outside the enum
				// throws.
				switch (FirstDayOfWeek)
				{
					case System.DayOfWeek.Sunday:
						return 0;
					case System.DayOfWeek.Monday:
						return 1;
					case System.DayOfWeek.Tuesday:
						return 2;
					case System.DayOfWeek.Wednesday:
						return 3;
					case System.DayOfWeek.Thursday:
						return 4;
					case System.DayOfWeek.Friday:
						return 5;
					case System.DayOfWeek.Saturday:
						return 6;
					default:
						throw new InvalidOperationException($"Unexpected day of week: {FirstDayOfWeek}");
				}
			}
		}

		/// <summary>
		/// Static, so setting it affects every instance; while it is true, IsEvaluatable returns
		/// false.
		/// </summary>
		internal static bool SuppressEvaluation { get; set; }

		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			// Run for its side effect of setting IntervalType and FirstDayOfWeek; its result is
			// not used here.
			Validate(function, modelEntity);

			Type t = typeof(DateTime?);
			Expression date = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out t, IgnorePermissions, ExpressionParameters);
			MethodInfo getValue = typeof(DateTime?).GetMethod("get_Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			MethodInfo getDay = typeof(DateTime).GetMethod("get_Day", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			MethodInfo getMonth = typeof(DateTime).GetMethod("get_Month", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			MethodInfo getDate = typeof(DateTime).GetMethod("get_Date", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			MethodInfo addDays = typeof(DateTime).GetMethod("AddDays", BindingFlags.Public | BindingFlags.Instance);
			MethodInfo addMonths = typeof(DateTime).GetMethod("AddMonths", BindingFlags.Public | BindingFlags.Instance);
			MethodInfo addYears = typeof(DateTime).GetMethod("AddYears", BindingFlags.Public | BindingFlags.Instance);
			ConstructorInfo ctor = typeof(DateTime).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int) });

			// An empty date gives null; the interval end is computed only for a value.
			Expression source = date;
			// Captures source rather than date because date is reassigned to the Value call next,
			// and a lambda sees a variable's latest value.
			Func<Expression, Expression> orNull = e => Expression.Condition(Expression.Equal(source, Expression.Constant(null, source.Type)), Expression.Constant(null, typeof(DateTime?)), Expression.Convert(e, typeof(DateTime?)));
			date = Expression.Call(date, getValue);

			switch (IntervalType)
			{
				case TimeIntervalType.Day:
					return orNull(Expression.Call(date, getDate));
				case TimeIntervalType.Month:
					// Builds -(Day - 1) with overflow checks, the shift back to the first of the
					// month.
					UnaryExpression daysToSubtract = Expression.MakeUnary(ExpressionType.NegateChecked, Expression.MakeBinary(ExpressionType.SubtractChecked, Expression.Call(date, getDay), Expression.Constant(1)), null);
					// Goes to the first of the month, forward one month, then back one day: 15
					// February 2024 gives 1 February, then 1 March, then 29 February, at midnight.
					return orNull(Expression.Call(
								Expression.Call(
									Expression.Call(
										Expression.Call(date, getDate), addDays, Expression.ConvertChecked(daysToSubtract, typeof(double))),
											addMonths, Expression.Constant(1)),
												addDays, Expression.Constant((double)-1)));
				case TimeIntervalType.Week:
					// The week end comes from DateTimeExtensions.LastDayOfWeek with the configured
					// first day of week.
					return orNull(Expression.Call(new Func<DateTime, System.DayOfWeek, DateTime>(DateTimeExtensions.LastDayOfWeek).Method, date, Expression.Constant(FirstDayOfWeek)));
				default:
					throw new NotImplementedException(string.Format("LastOfInterval does not support TimeIntervalType {0} yet.", IntervalType.ToString()));
			}
		}

		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			Type dateType = (function.Children[1] as DaldaViaCommonTree).GetClrType();

			Type secondArgumentType = (function.Children[2] as DaldaViaCommonTree).GetClrType();
			// Accepts two or three arguments after child 0, the first being DateTime or DateTime?,
			// both of which are assignable to DateTime?.
			if (function.Children.Count < 3
				|| function.Children.Count > 4
				|| !typeof(DateTime?).IsAssignableFrom(dateType))
				return false;

			IEnumerable<AstSourceContext> sourceContexts = function.FindAncestors<ISourceContextProvider>().Select(isc => isc.SourceContext);
			// The interval may be a TimeIntervalType constant or a string naming one; Enum.Parse
			// is case-sensitive and throws on an unknown name.
			if (secondArgumentType == typeof(TimeIntervalType))
				IntervalType = GetConstantValue<TimeIntervalType>(function.Children[2], sourceContexts);
			else if (typeof(string).IsAssignableFrom(secondArgumentType))
				IntervalType = (TimeIntervalType)Enum.Parse(typeof(TimeIntervalType), GetConstantValue<string>(function.Children[2], sourceContexts));
			else
				return false;

			if (function.Children.Count > 3)
			{
				var thirdArgument = function.Children[3] as DaldaViaCommonTree;
				var thirdArgumentClrType = thirdArgument.GetClrType();
				// The first day of week follows the same pattern: a DayOfWeek constant or a string
				// parsed into one.
				if (thirdArgumentClrType == typeof(System.DayOfWeek))
					FirstDayOfWeek = GetConstantValue<System.DayOfWeek>(function.Children[3], sourceContexts);
				else if (typeof(string).IsAssignableFrom(thirdArgumentClrType))
					FirstDayOfWeek = (System.DayOfWeek)Enum.Parse(typeof(System.DayOfWeek), GetConstantValue<string>(function.Children[3], sourceContexts));
				else
					return false;

			}
			return true;
		}

		protected internal override bool IsEvaluatable(params object[] args)
		{
			return !SuppressEvaluation && base.IsEvaluatable(args);
		}

		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}
	}
}
