using System;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// 002 where-clause (AstWhere)
	/// Represents the WHERE-Clause
	/// </summary>
	[Serializable]
	internal class AstWhere : DaldaViaCommonTree
	{
		public AstWhere()
		: base()
		{
		}
		
		public AstWhere(IToken token)
		: base(token)
		{
		}

		public DaldaViaCommonTree SearchCondition
		{
			get;
			set;
		}

		/// <summary>
		/// Starts the verification of the defined element. AstWhere element must have a predicate.
		/// </summary>
		/// <param name="modelElement"></param>
		protected override void Validate(ModelElement modelElement)
		{
			base.Validate(modelElement);
			// Children[0] is the node the parser attached first; a where-clause holding anything
			// other than a relational, logical, in or has-changed node is rejected here.
			if (!(Children[0] is AstRelationalOperator)) {
				if (!(Children[0] is AstLogicalOperator)) {
					if (!(Children[0] is AstHasChangedFunction)) {
						if (!(Children[0] is AstInOperator)) {
							throw new ArgumentException("The where-clause does not contain a predicate");
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Validates the environment
		/// Optimizes the syntax tree by applying query optimizations
		/// </summary>
		/// <param name="modelElement"></param>
		protected override void ValidateEnvironment(ModelElement modelElement)
		{
			// Base validation runs before optimizing, so the tree is checked in its parsed form.
			base.ValidateEnvironment(modelElement);
			OptimizeTree(modelElement);
		}

		protected override void OptimizeTree(DataModel.ModelElement modelElement)
		{
			// SearchCondition is set in the tree adaptor when the first child is added; a where
			// node built without children would fail here.
			this.SearchCondition = SearchCondition.OptimizedTree;
		}
	}
}
