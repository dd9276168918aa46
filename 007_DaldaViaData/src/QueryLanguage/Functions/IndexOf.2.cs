using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Calculates the position of the first index of a substring relative to a given string (one-based index)
	/// </summary>
	internal class IndexOf : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="IndexOf"/> class 
		/// </summary>
		internal IndexOf() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			// Children[0] holds the function name itself, so the arguments start at index 1;
			// Validate guarantees exactly two arguments are present.
			Type resultType = null;
			Expression text = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[1] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, null);
			Expression searchItem = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out resultType, IgnorePermissions, null);
			// The static helper is called with a null instance; the translated argument
			// expressions must both be typed string or Expression.Call throws.
			MethodCallExpression callExpression = Expression.Call(null, new Func<string, string, int>(IndexOfString).Method, new[] { text, searchItem });
			return callExpression;
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			if (function.Children.Count != 3) return false; // two parameters: values to check on
			if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string)) return false; // value to check on should be a string
			if (((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string)) return false; // value to check against should be a string
			return true;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Data type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			// The declared type is decimal? while the built expression yields int, so callers
			// relying on the declared type see a different runtime type.
			return typeof(decimal?);
		}

		/// <summary>
		/// Calculates the position of the first index of a substring relative to a given string (one-based index)
		/// </summary>
		/// <param name="text">The string to search in</param>
		/// <param name="searchItem">The substring to find the position of</param>
		/// <returns>One-based index of the searchItem, zero if it is not found</returns>
		private static int IndexOfString(string text, string searchItem)
		{
			// string.IndexOf returns -1 when not found, so adding one maps "absent" to 0 and the
			// first character to 1. For example, "abc" and "b" give 1 + 1 = 2. A null text gives 0.
			if (text == null)
				return 0;
			var result = text.IndexOf(searchItem) + 1;
			return result;
		}
	}
}
