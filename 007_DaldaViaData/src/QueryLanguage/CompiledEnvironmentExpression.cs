using System;
using System.Collections.Generic;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a compiled expression that is dependent on the environment.
	/// </summary>
	internal class CompiledEnvironmentExpression<T> : CompiledExpressionBase<T>
	{
		/// <summary>
		/// Takes the entity, the environment and the query parameters; the value is supplied by the
		/// caller, not built here.
		/// </summary>
		private Func<EntityObject, Environment, IEnumerable<QueryParameter>, T> function;

		internal CompiledEnvironmentExpression(string expression, AstSourceContext ast, Type dataType, IEnumerable<string> properties, IEnumerable<string> relations, IEnumerable<IAstMemberAccessNode> memberAccesses, Func<EntityObject, Environment, IEnumerable<QueryParameter>, T> function) : base(expression, ast, dataType, properties, relations, memberAccesses)
		{
			this.function = function;
		}

		/// <summary>
		/// Gets the function.
		/// </summary>
		/// <value>The function.</value>
		internal Func<EntityObject, Environment, IEnumerable<QueryParameter>, T> Function
		{
			get { return this.function; }
		}
	}
}
