using System;
using System.Linq.Expressions;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Converts a UTC date/time to local time
	/// </summary>
	internal class ToLocal : ToUtc
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToLocal"/> class 
		/// </summary>
		internal ToLocal() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// This reuses the base builder and passes only a different converter, so argument
			// handling and validation stay identical to ToUtc.
			return GetExpressionTree(function, param, modelEntity, ConvertToLocal);
		}

		/// <summary>
		/// Converts a UTC datetime to local time
		/// </summary>
		/// <param name="dateTimeToConvert">DataTime to convert</param>
		/// <returns>Local time</returns>
		private static DateTime? ConvertToLocal(DateTime? dateTimeToConvert)
		{
			// ToLocalTime on an Unspecified value treats it as UTC. The result is stamped
			// Unspecified again so repeated conversions stay symmetric with ConvertToUtc. Null
			// passes through as null.
			return dateTimeToConvert == null ? (DateTime?)null : new DateTime(((DateTime)dateTimeToConvert).ToLocalTime().Ticks, DateTimeKind.Unspecified);
		}
	}
}
