/*
 * Static helpers for building date expressions: one appends an add-interval call to a nullable
 * date expression, one scales seconds to hours and one applies an add function to a boxed date.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal class DateTimeHelper
	{
		internal static MethodCallExpression AddDatePart(Expression dateParam, MethodInfo addDatePartDelegateCall, int intervalsToAdd)
		{
			MethodInfo getValue = typeof(DateTime?).GetMethod("get_Value", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
			// Reads Value of the nullable date, so the built call needs a non-null date; the count
			// is passed as a double constant, 3 becoming 3.0.
			dateParam = Expression.Call(dateParam, getValue);
			return Expression.Call(dateParam, addDatePartDelegateCall, Expression.Constant(Convert.ToDouble(intervalsToAdd)));
		}

		/// <summary>
		/// Seconds as hours, as the SQL rendering divides by 3600; null stays null.
		/// </summary>
		internal static decimal? SecondsToHours(decimal? seconds)
		{
			return seconds / 3600m;
		}

		internal static DateTime Add<T>(object dateTime, T amountToAdd, Func<DateTime, T, DateTime> functor)
		{
			// A boxed DateTime unboxes here as well as a DateTime?, so the cast below is reached
			// only for null or another type, where it throws.
			DateTime? dt = dateTime as DateTime?;
			if (dt.HasValue)
				return functor(dt.Value, amountToAdd);
			return functor((DateTime)dateTime, amountToAdd);
		}
	}
}
