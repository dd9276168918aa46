/*
 * Parses its text with the parser's NestedStatement rule and exposes the resulting statement tree.
 * Throws AstException when the root that the tree adaptor produced is not an AstStatement.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
  internal sealed class NestedQueryLanguageStatement : QueryLanguageElement
  {
    #region Initialization (Public Constructors)

    public NestedQueryLanguageStatement()
    {
    }

    public NestedQueryLanguageStatement(String elementText)
      : base(elementText)
    {
    }

    #endregion

    #region Properties (Public)/Indexer

    public AstStatement StatementSyntaxTree { get; private set; }

    #endregion

    /// <summary>
    /// Needs a non-empty ElementText, because CreateParser throws otherwise.
    /// </summary>
    public override void Parse()
    {
      AstParserRuleReturnScope<Object, IToken> output = CreateParser().NestedStatement();

      StatementSyntaxTree = output.Tree as AstStatement;
      if (StatementSyntaxTree == null)
        throw new AstException("Root node of the AST is not AstStatement object");
    }
  }
}
