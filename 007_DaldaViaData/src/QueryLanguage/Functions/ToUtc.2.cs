using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Converts a local date/time to UTC
	/// </summary>
	internal class ToUtc : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ToUtc"/> class 
		/// </summary>
		internal ToUtc() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, Data.DataModel.ModelEntityBase modelEntity)
		{
			return GetExpressionTree(function, param, modelEntity, ConvertToUtc);
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Children[0] is the function name, so a count of 2 means exactly one argument.
			if (function.Children.Count != 2) return false; // single parameter (date/time to convert)
			var firstParamType = (function.Children[1] as DaldaViaCommonTree).GetClrType();
			// Both DateTime and DateTime? are accepted. The converter takes DateTime?, however, so
			// a non-nullable input expression would not match the call signature unless the
			// translator widens it.
			if (firstParamType != typeof(DateTime) && firstParamType != typeof(DateTime?)) return false; // first param must be a date time
			return true;
		}

		/// <summary>
		/// Gets the return type of the function
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Return type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(DateTime?);
		}

		/// <summary>
		/// Gets the expression that can be used to convert a dataTime to a local or utc time
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <param name="converter">Function to convert the time with</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		protected Expression GetExpressionTree(AstFunction function, ParameterExpression param, Data.DataModel.ModelEntityBase modelEntity, Func<DateTime?, DateTime?> converter)
		{
			// The initial value is overwritten by the out parameter and is not used afterwards.
			Type resultType = typeof(DateTime?);
			Expression input = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, ExpressionParameters);
			// converter.Method must be static, because the call is built with a null instance.
			// Subclasses pass a private static method for this reason.
			MethodCallExpression callExpression = Expression.Call(null, converter.Method, new[] { input });
			return callExpression;
		}

		/// <summary>
		/// Converts a local time datetime to utc time
		/// </summary>
		/// <param name="dateTimeToConvert">DataTime to convert</param>
		/// <returns>Utc time</returns>
		private static DateTime? ConvertToUtc(DateTime? dateTimeToConvert)
		{
			// ToUniversalTime on an Unspecified value treats it as local time. The result is
			// stamped Unspecified so that the output carries no kind into later comparisons. Null
			// maps to null.
			return dateTimeToConvert == null ? (DateTime?)null : new DateTime(((DateTime)dateTimeToConvert).ToUniversalTime().Ticks, DateTimeKind.Unspecified);
		}
	}
}
