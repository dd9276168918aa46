using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// Returns whether the current context is in system mode
	/// </summary>
	internal class GetIsInSystemMode : InMemoryFunction
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GetIsInSystemMode"/> class 
		/// </summary>
		internal GetIsInSystemMode() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="GetIsInSystemMode"/> class 
		/// </summary>
		/// <param name="context">Data context</param>
		internal GetIsInSystemMode(DataContext context) : base(context) { }

		/// <summary>
		/// Gets the <see cref="Expression"/> representing this function
		/// </summary>
		/// <param name="function">Function to create the expression tree for</param>
		/// <param name="param">Current expression selector parameter</param>
		/// <param name="modelEntity">Entity being selected in the query</param>
		/// <returns><see cref="Expression"/> representing the function</returns>
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			// The environment parameter is passed in, so the flag is read per evaluation from the
			// current context.
			MethodCallExpression callInternal = Expression.Call(new Func<DaldaVia.Data.Environment, bool>(IsInSystemMode).Method, EnvironmentParameter);
			return callInternal;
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
		/// Gets the return type of the function
		/// </summary>
		/// <param name="args">Arguments</param>
		/// <returns>Return type</returns>
		protected internal override Type GetClrReturnType(params object[] args)
		{
			return typeof(bool);
		}

		/// <summary>
		/// Indicates whether or not this function is suited for evaluation at load-time.
		/// </summary>
		/// <param name="args">Function args</param>
		/// <returns>True when a function could be evalauted at load time</returns>
		protected internal override bool IsEvaluatable(params object[] args)
		{
			// Load-time evaluation freezes the flag at its value when the expression is loaded, so
			// a later mode change is not seen by an evaluated result.
			return true;
		}

		/// <summary>
		/// Returns whether the current context is in system mode
		/// </summary>
		/// <param name="environment">Execution environment</param>
		/// <returns>Whether the current context is in system mode</returns>
		private static bool IsInSystemMode(DaldaVia.Data.Environment environment)
		{
			// Every link in the chain is null-checked, so a missing environment, context or model
			// yields false instead of throwing.
			return environment != null && environment.ParentContext != null && environment.ParentContext.Model != null && environment.ParentContext.Model.IsSystemMode;
		}
	}
}
