/*
 * Base class of the parsed query pieces. A subclass holds the text and implements Parse by calling
 * one grammar rule on a parser from CreateParser. Each call builds a fresh lexer, token stream and
 * parser, with the custom tree adaptor set so that the parser produces the typed nodes.
 */
using System;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage
{
  internal abstract class QueryLanguageElement
  {
    #region Initialization (Public Constructors)

    /// <summary>
    /// Initialization of an empty QueryLanguageElement instance.
    /// </summary>
    public QueryLanguageElement()
    {
    }

    /// <summary>
    /// Initialization of an QueryLanguageElement instance.
    /// </summary>
    /// <param name="elementText">The query language element as plain text.</param>
    public QueryLanguageElement(string elementText)
    {
      ElementText = elementText;
    }

    #endregion

    #region Properties (Public)/Indexer

    public string ElementText { get; set; }

    #endregion

    public abstract void Parse();

    protected internal QueryLanguageParser CreateParser()
    {
      // A piece built with the parameterless constructor must have ElementText set before Parse is
      // called.
      if (string.IsNullOrEmpty(ElementText))
      {
        throw new InvalidOperationException("Cannot create parser if ElementText is null or empty.");
      }
      ICharStream stream = new ANTLRStringStream(ElementText);
      QueryLanguageLexer lexer = new QueryLanguageLexer(stream);
      ITokenStream tokenStream = new CommonTokenStream(lexer);
      QueryLanguageParser parser = new QueryLanguageParser(tokenStream);
      ITreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
      parser.TreeAdaptor = adaptor;
      return parser;
    }
  }
}
