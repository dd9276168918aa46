using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Calculates the footprint of an input string by returning the alphanumeric version of the soundex code.
	/// </summary>
	/// <remarks>For more information, see http://en.wikipedia.org/wiki/Soundex</remarks>
	internal class Soundex : AbstractFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Soundex"/> class 
		/// </summary>
		internal Soundex() { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, DaldaVia.Data.DataModel.ModelEntityBase modelEntity)
		{
			// This function has no in-memory evaluation. Building the expression always throws, so
			// it only works where it is translated elsewhere.
			throw new NotSupportedException("Function is not supported in-memory");
		}

		/// <summary>
		/// Validates the hierarchy of the function and its direct children
		/// </summary>
		/// <param name="function">Function node to validate</param>
		/// <param name="modelElement">Optionally an element that represents the <see cref="Data.DataModel.ModelEntityBase"/> which this function is applied to</param>
		protected internal override bool Validate(AstFunction function, ModelElement modelElement)
		{
			// Any argument count or type passes, so an invalid call surfaces only later.
			return true;
		}

		/// <summary>
		/// Indicates whether or not this function is suited for evaluation at load-time
		/// </summary>
		/// <param name="args">Function args</param>
		/// <returns>False</returns>
		protected internal override bool IsEvaluatable(params object[] args)
		{
			// This function must not be evaluated at load time, because no in-memory
			// implementation exists.
			return false;
		}

		/// <summary>
		/// Gets the return data type for this instance
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Data type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(string);
		}
	}
}
