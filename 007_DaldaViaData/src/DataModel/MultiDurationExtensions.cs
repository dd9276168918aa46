using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	///     Extensions methods for the multi duration class
	/// </summary>
	public static class MultiDurationExtensions
	{
		/// <summary>
		///     Builds a predicate usable in a query from a multi duration instance out of two properties.
		/// </summary>
		/// <param name="predicate">The predicate.</param>
		/// <param name="queryParams">The query parameters.</param>
		/// <param name="multiDuration">Duration of the multi.</param>
		/// <param name="signalBeginProperty">The signal begin property.</param>
		/// <param name="signalEndProperty">The signal end property.</param>
		public static void BuildMultiDurationPredicate(out string predicate, out ICollection<QueryParameter> queryParams,
			MultiDuration multiDuration, string signalBeginProperty, string signalEndProperty)
		{
			// A non-flat input is replaced by a new flattened instance built from its durations,
			// so the argument itself is never flattened here.
			if (!multiDuration.Flat)
			{
				var newMultiDuration = new MultiDuration(multiDuration.Durations);
				newMultiDuration.Flatten();
				multiDuration = newMultiDuration;
			}
			var index = 0;
			var conditions = new List<string>();
			var parameters = new List<QueryParameter>();
			foreach (var duration in multiDuration.Durations)
			{
				// Each duration gets its own pair of indexed parameters, so the third range is
				// bound as @Begin2 and @End2 and names never clash.
				var beginParamName = "@Begin" + index;
				var endParamName = "@End" + index;
				// This is an overlap test: a signal matches when it begins no later than the range
				// end and ends no earlier than the range begin. Touching endpoints count as a
				// match.
				var condition = "(" + signalBeginProperty + " <= " + endParamName + " And " + signalEndProperty + " >= " +
				                beginParamName + ")";

				parameters.Add(new QueryParameter(beginParamName, duration.BeginTime));
				parameters.Add(new QueryParameter(endParamName, duration.EndTime));

				conditions.Add(condition);

				index++;
			}
			// With no durations the filter is always true and no parameters are returned, so an
			// empty set does not restrict the query.
			if (conditions.Count > 0)
			{
				predicate = " ( " + string.Join(" Or ", conditions.ToArray()) + " ) ";
			}
			else
			{
				predicate = " (1 = 1) ";
			}

			queryParams = parameters;
		}


		/// <summary>
		///     Builds a predicate usable in a query from a multi duration instance out of one property.
		/// </summary>
		/// <param name="predicate">The predicate.</param>
		/// <param name="queryParams">The query parameters.</param>
		/// <param name="multiDuration">Duration of the multi.</param>
		/// <param name="signalEventTimeProperty">The signal event time property.</param>
		public static void BuildMultiDurationPredicate(out string predicate, out ICollection<QueryParameter> queryParams,
			MultiDuration multiDuration, string signalEventTimeProperty)
		{
			// A point-in-time signal is treated as a zero-length interval, so it matches a range
			// when begin <= time <= end.
			BuildMultiDurationPredicate(out predicate, out queryParams, multiDuration, signalEventTimeProperty,
				signalEventTimeProperty);
		}
	}
}
