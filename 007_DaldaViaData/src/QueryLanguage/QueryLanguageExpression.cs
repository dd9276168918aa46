/*
 * Parses expression text into a tree of common tree nodes, choosing between the grammar's
 * stand-alone expression rule and its plain expression rule.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
  internal sealed class QueryLanguageExpression : QueryLanguageElement
  {
    #region Private Fields

    /// <summary>
    /// True when only text is passed to the constructor; the parameterless constructor leaves it
    /// false, which selects the plain expression rule.
    /// </summary>
    private bool isStandaloneExpression;

    #endregion

    #region Initialization (Public Constructors)

    public QueryLanguageExpression()
    {
    }

    public QueryLanguageExpression(string elementText)
      : this(elementText, true)
    {
    }

    public QueryLanguageExpression(string elementText, bool isStandaloneExpression)
      : base(elementText)
    {
      this.isStandaloneExpression = isStandaloneExpression;
    }

    #endregion

    #region Properties (Public)/Indexer

    public DaldaViaCommonTree ExpressionSyntaxTree { get; private set; }

    #endregion

    /// <summary>
    /// Whichever rule runs must yield a common tree root, otherwise AstException is thrown.
    /// ExpressionSyntaxTree stays null until this method succeeds.
    /// </summary>
    public override void Parse()
    {
      if (isStandaloneExpression)
      {
        AstParserRuleReturnScope<Object, IToken> output = CreateParser().StandAloneExpression();
        ExpressionSyntaxTree = output.Tree as DaldaViaCommonTree;
        if (ExpressionSyntaxTree == null)
          throw new AstException("Root node of the AST is not DaldaViaCommonTree object");
      }
      else
      {
        AstParserRuleReturnScope<Object, IToken> output = CreateParser().Expression();
        ExpressionSyntaxTree = output.Tree as DaldaViaCommonTree;
        if (ExpressionSyntaxTree == null)
          throw new AstException("Root node of the AST is not DaldaViaCommonTree object");
      }
    }
  }
}
