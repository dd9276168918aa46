namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Class for parsing expression element of abstract syntax tree
	/// </summary>
	internal sealed class QueryLanguageExpression : QueryLanguageElement
	{
		private bool isStandaloneExpression = false;
		
		public QueryLanguageExpression()
		{
		}

		/// <summary>
		/// A single-argument construction always parses through the stand-alone expression rule.
		/// </summary>
		public QueryLanguageExpression(string elementText)
		: this (elementText, true)
		{
		}
		
		public QueryLanguageExpression(string elementText, bool isStandaloneExpression)
		: base(elementText)
		{
			this.isStandaloneExpression = isStandaloneExpression;
		}

		/// <summary>
		/// Root node of the expression syntax tree
		/// </summary>
		public DaldaViaCommonTree ExpressionSyntaxTree
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Converts the element text into AST
		/// </summary>
		public override void Parse()
		{
			// Assigns the root node created in AstCreator to ExpressionSyntaxTree
			// If the root node is not DaldaViaCommonTree, AstException is thrown
			if (this.isStandaloneExpression)
			{
				QueryLanguageParser.standAloneExpression_return standAlonepressionResult = CreateParser().StandAloneExpression();
				this.ExpressionSyntaxTree = (standAlonepressionResult.Tree as DaldaViaCommonTree);
				// A null tree here means the adaptor produced a node type outside
				// DaldaViaCommonTree.
				if (this.ExpressionSyntaxTree == null)
				{
					throw new AstException("Root node of the AST is not DaldaViaCommonTree object");
				}
			}
			else
			{
				QueryLanguageParser.expression_return expressionResult = CreateParser().Expression();
				this.ExpressionSyntaxTree = (expressionResult.Tree as DaldaViaCommonTree);
				if (this.ExpressionSyntaxTree == null)
				{
					throw new AstException("Root node of the AST is not DaldaViaCommonTree object");
				}
			}
		}
	}
}
