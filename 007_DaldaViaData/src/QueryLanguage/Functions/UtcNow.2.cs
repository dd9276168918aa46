using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Returns UTC time, converted to unspecified
	/// </summary>
	internal class UtcNow : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UtcNow"/> class 
		/// </summary>
		internal UtcNow() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// The method has no parameters, so an empty argument array is passed.
			Expression callExpr = Expression.Call(new Func<DateTime?>(UtcNowInternal).Method, new Expression[0]);
			return callExpr;
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 1) return false; // no params
			return true;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Data type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}

		/// <summary>
		/// Indicates whether or not this function is suited for evaluation at load-time.
		/// </summary>
		/// <param name="args">Function args</param>
		/// <returns>True when a function could be evalauted at load time</returns>
		protected internal override bool IsEvaluatable(params object[] args)
		{
			// Returning true lets the value be computed once at load time, so every row of one
			// evaluation shares the same instant.
			return true;
		}

		/// <summary>
		/// Gets the UTC time, converted to unspecified
		/// </summary>
		/// <returns>DateTime.UtcNow.</returns>
		private static DateTime? UtcNowInternal()
		{
			// The kind is reset to Unspecified so that a later ToUtc or ToLocal call, or a
			// comparison, treats the ticks as they stand and applies no further kind-based shift.
			return new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Unspecified);
		}
	}
}
