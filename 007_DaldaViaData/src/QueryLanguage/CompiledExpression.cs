using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a compiled expression.
	/// </summary>
	public class CompiledExpression<T> : CompiledExpressionBase<T>
	{
		/// <summary>
		/// Compiled lazily from functionExpression the first time Function is read, so the
		/// expression tree stays available until then.
		/// </summary>
		private Func<EntityObject, T> function;
		private Expression<Func<EntityObject, T>> functionExpression;

		internal CompiledExpression(string expression, AstSourceContext ast, Type dataType, IEnumerable<string> properties, IEnumerable<string> relations, IEnumerable<IAstMemberAccessNode> memberAccesses, Expression<Func<EntityObject, T>> functionExpr) : base(expression, ast, dataType, properties, relations, memberAccesses)
		{
			this.function = null;
			this.functionExpression = functionExpr;
		}

		/// <summary>
		/// Gets the function.
		/// </summary>
		/// <value>The function.</value>
		public Func<EntityObject, T> Function
		{
			get
			{
				// Double-checked locking means Compile runs at most once per instance. The lock is
				// taken on the instance itself, so outside code that locks the same object can
				// contend with it.
				if (this.function == null)
				{
					lock (this)
					{
						if (function == null)
							function = functionExpression.Compile();
					}
				}

				return this.function;
			}
		}

		/// <summary>
		/// Tries to invoke this instance and return a result of type T.
		/// </summary>
		/// <param name="entityObject">The entity object.</param>
		/// <param name="result">The result.</param>
		/// <param name="exception">an exception if one happened while evaluating the expression</param>
		/// <returns>true if this instance evaluated succsessfully; false if an error occured. Check the resulting exception for more details.</returns>
		internal bool TryGetFunctionResult(EntityObject entityObject, out T result, out Exception exception)
		{
			// Any exception from the compiled function, including one thrown by the first-time
			// compilation, is turned into a false result. The exception is logged only at Debug
			// level.
			try
			{
				result = this.Function(entityObject);
				exception = null;
				return true;
			}
			catch (Exception ex)
			{
				result = default(T);
				exception = ex;
				Common.Logger.Write(Common.LogLevel.Debug, String.Format("Failed to get result for expression '{0}'", Expression));
				return false;
			}
		}
	}
}
