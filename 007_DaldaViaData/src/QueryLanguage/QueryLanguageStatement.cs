/*
 * Parses a full query with the grammar's Statement rule and keeps the root as an AstStatement,
 * which QueryHelper uses to reach the from clause and the result entity.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
  internal sealed class QueryLanguageStatement : QueryLanguageElement
  {
    #region Initialization (Public Constructors)

    public QueryLanguageStatement()
    {
    }

    public QueryLanguageStatement(String elementText)
      : base(elementText)
    {
    }

    #endregion

    #region Properties (Public)/Indexer

    public AstStatement StatementSyntaxTree { get; private set; }

    #endregion

    /// <summary>
    /// Fails with AstException when the root node has any other type.
    /// </summary>
    public override void Parse()
    {
      AstParserRuleReturnScope<Object, IToken> output = CreateParser().Statement();

      StatementSyntaxTree = output.Tree as AstStatement;
      if (StatementSyntaxTree == null)
        throw new AstException("Root node of the AST is not AstStatement object");
    }
  }
}
