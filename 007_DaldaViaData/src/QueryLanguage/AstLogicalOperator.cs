using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Represents a logical operation.
	/// </summary>
	internal sealed class AstLogicalOperator : DaldaViaCommonTree
	{
		#region constants
		/// <summary>
		/// Token type ids of the generated parser that OptimizeTree recognises as OR and AND.
		/// </summary>
		private const int OrTokenType = QueryLanguageParser.OR;
		private const int AndTokenType = QueryLanguageParser.AND;
		#endregion

		#region constructor
		/// <summary>
		/// Creates a new instance of the AstLogicalOperator class.
		/// </summary>
		public AstLogicalOperator() : base()
		{ }

		/// <summary>
		/// Creates a new instance of the AstLogicalOperator class.
		/// </summary>
		public AstLogicalOperator(Antlr.Runtime.IToken token) : base(token)
		{ }
		#endregion

		#region properties
		/// <summary>
		/// Gets the left side of the operation.
		/// </summary>
		public DaldaViaCommonTree Left
		{
			// Returns null rather than throwing when the node has no children yet, so callers that
			// run before the children are attached must check for null.
			get { return this.Children.Count <= 0 ? null : this.Children[0] as DaldaViaCommonTree; }
		}
		/// <summary>
		/// Gets the right side of the operation.
		/// </summary>
		public DaldaViaCommonTree Right
		{
			get { return this.Children.Count <= 1 ? null : this.Children[1] as DaldaViaCommonTree; }
		}
		#endregion

		#region methods
		/// <summary>
		/// Returns the CLR type of this element.
		/// </summary>
		/// <returns>Type</returns>
		public override Type GetClrType()
		{
			return typeof(bool);
		}

		/// <summary>
		/// Determines whether this expression evaluates to a constant expression that can be replaced by a literal.
		/// </summary>
		/// <returns>true if this expression is evaluatable; otherwise, false</returns>
		/// <remarks>Logical expressions are evaluatable if the left and right ar evaluatable.</remarks>
		protected internal override bool IsEvaluatable()
		{
			// Both sides must be evaluatable; a single constant side is not enough to fold the
			// whole node here, although OptimizeExpression can still short-circuit on one known
			// side.
			return this.Left.IsEvaluatable() && this.Right.IsEvaluatable();
		}

		/// <summary>
		/// Performs semantic _Validation of this instance.
		/// </summary>
		/// <param name="modelElement">The root model element (entity or dataset) for this syntax tree.</param>
		protected override void Validate(DataModel.ModelElement modelElement)
		{
			base.Validate(modelElement);

			// Either side may be a plain or nullable boolean; any other result type is rejected
			// before optimisation runs.
			Type leftType = this.Left.GetClrType();
			Type rightType = this.Right.GetClrType();

			if ((leftType != typeof(bool) && leftType != typeof(bool?)) || (rightType != typeof(bool) && rightType != typeof(bool?)))
				throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "The result types of the comparison expression must both be boolean. Left: {0} Right: {1}", leftType.ToString(), rightType.ToString()));
		}

		/// <summary>
		/// Performs same semantic checks as <see cref="M:Validate(DataModel.ModelElement)"/> plus additionaly check the environment.
		/// </summary>
		/// <param name="modelElement"></param>
		protected override void ValidateEnvironment(DataModel.ModelElement modelElement)
		{
			base.ValidateEnvironment(modelElement);

			// Optimisation runs only after the environment is validated, because evaluating a side
			// needs the environment values and parameters.
			OptimizeTree(modelElement);
		}

		/// <summary>
		/// Optimizes this instance.
		/// </summary>
		/// <param name="modelElement">The model element.</param>
		/// <remarks>Depending on wether this is an OR or AND operator, if one side is always true, the result of this expression is always true (or false respectively).</remarks>
		protected override void OptimizeTree(DataModel.ModelElement modelElement)
		{
			if (base.Type == OrTokenType)
			{
				// For OR, a single side known to be true makes the whole node true, which is
				// replaced by the always-true expression "1 = 1".
				OptimizeExpression(modelElement, (bool? left, bool? right) => 
						(left.HasValue && left.Value) || (right.HasValue && right.Value), 
					"1 = 1");
			}
			else if (base.Type == AndTokenType)
			{
				// For AND, both sides must be known and true before the node is replaced by "1 =
				// 1".
				OptimizeExpression(modelElement, (bool? left, bool? right) => 
						(left.HasValue && left.Value) && (right.HasValue && right.Value),
					"1 = 1");
			}
		}

		private void OptimizeExpression(DataModel.ModelElement modelElement, Func<bool?, bool?, bool> predicate, string substitutingExpression)
		{
			bool? leftValue, rightValue;
			GetLeftRightValue(modelElement, out leftValue, out rightValue);
			// Nothing is folded when neither side could be evaluated; only the children's own
			// optimised trees are spliced in.
			if (leftValue.HasValue || rightValue.HasValue)
			{
				if (predicate(leftValue, rightValue))
				{
					var compiledExpression = new QueryLanguageExpression(substitutingExpression);
					compiledExpression.Parse();
					this.OptimizedTree = compiledExpression.ExpressionSyntaxTree;
					return;
				}
				
				// Reached only when the predicate failed, so with both sides known the result is
				// false and the node is replaced by the always-false "1 = 0". With one side known
				// and the predicate false, no folding happens.
				if (leftValue.HasValue && rightValue.HasValue)
				{
					var compiledExpression = new QueryLanguageExpression("1 = 0");
					compiledExpression.Parse();
					this.OptimizedTree = compiledExpression.ExpressionSyntaxTree;
					return;
				}
			}

			// Children are replaced in place, so index 0 stays the left side and index 1 the right
			// side.
			if (this.Left.IsOptimized)
				this.ReplaceChildren(0, 0, this.Left.OptimizedTree);

			if (this.Right.IsOptimized)
				this.ReplaceChildren(1, 1, this.Right.OptimizedTree);
		}

		private void GetLeftRightValue(DataModel.ModelElement modelElement, out bool? leftValue, out bool? rightValue)
		{
			leftValue = null;
			rightValue = null;
			// Parameters are gathered from every enclosing source context; with no provider above
			// this node, both values stay null and nothing is folded.
			IList<ISourceContextProvider> sourceContextProviders = FindAncestors<ISourceContextProvider>(this);
			if (sourceContextProviders != null && sourceContextProviders.Count > 0)
			{
				IEnumerable<QueryParameter> parameters = sourceContextProviders.SelectMany(scp => scp.SourceContext.Parameters);
				if (this.Left.IsEvaluatable())
					leftValue = (bool?)DataModel.ExpressionCompiler.EvaluateExpression(this.Left.OptimizedTree, modelElement, false, parameters, null, this.Environment);

				if (this.Right.IsEvaluatable())
					rightValue = (bool?)DataModel.ExpressionCompiler.EvaluateExpression(this.Right.OptimizedTree, modelElement, false, parameters, null, this.Environment);
			}
		}
		#endregion
	}
}
