/*
 * Base for query functions that have to run against a DataContext rather than be translated. It
 * throws when asked for an expression tree and reports that it cannot be evaluated directly.
 */
using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	/// <summary>
	/// A basic abstract function that has a DataContext member
	/// </summary>
	internal abstract class DataContextFunction : AbstractFunction
	{
		private DataContext context;

		internal DataContextFunction()
		{
		}

		internal DataContextFunction(DataContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Subclasses such as ChildUuids read the model and run queries through this context.
		/// </summary>
		protected internal DataContext Context
		{
			get { return context; }
			set { context = value; }
		}
		internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
		{
			throw new NotSupportedException("DataContext functions cannot provide an expression tree");
		}

		protected internal override bool IsEvaluatable(params object[] args)
		{
			return false;
		}
	}
}
