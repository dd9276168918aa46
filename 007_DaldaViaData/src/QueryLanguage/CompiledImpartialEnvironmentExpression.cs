using System;
using System.Collections.Generic;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a compiled expression that is dependent on the environment but not on a specific entity.
	/// </summary>
	internal class CompiledImpartialEnvironmentExpression<T> : CompiledExpressionBase<T>
	{
		/// <summary>
		/// Takes only the environment, for expressions that do not read any entity; the value is
		/// supplied by the caller.
		/// </summary>
		private Func<Environment, T> function;

		/// <summary>
		/// Gets the function.
		/// </summary>
		/// <value>The function.</value>
		internal Func<Environment, T> Function
		{
			get { return this.function; }
		}

		internal CompiledImpartialEnvironmentExpression(string expression, AstSourceContext ast, Type dataType, IEnumerable<string> properties, IEnumerable<string> relations, IEnumerable<IAstMemberAccessNode> memberAccesses, Func<Environment, T> function) : base(expression, ast, dataType, properties, relations, memberAccesses)
		{
			this.function = function;
		}
	}
}
