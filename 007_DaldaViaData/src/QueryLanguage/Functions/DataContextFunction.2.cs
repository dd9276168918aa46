/*
 * Base for query functions that carry a DataContext instead of translating to an expression tree:
 * GetExpressionTree always throws NotSupportedException and IsEvaluatable always returns false, so
 * derived functions must be resolved some other way.
 */
using Antlr.Runtime.Tree;
using System;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
	internal abstract class DataContextFunction : AbstractFunction
	{
		private DataContext context;

		internal DataContextFunction()
		{ }

		internal DataContextFunction(DataContext context)
		{
			this.context = context;
		}

		protected internal DataContext Context { get => context; set => context = value; }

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
