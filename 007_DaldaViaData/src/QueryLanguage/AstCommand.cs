using System;
using System.Security.Permissions;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Base class for parsing query language element
	/// </summary>
	internal abstract class QueryLanguageElement
	{
		public QueryLanguageElement()
		{
		}

		public QueryLanguageElement(string elementText)
		{
			ElementText = elementText;
		}

		/// <summary>
		/// Textual representation of the query language element
		/// </summary>
		public string ElementText { get; set; }

		/// <summary>
		/// Converts the element text into AST
		/// </summary>
        public abstract void Parse();

		internal protected QueryLanguageParser CreateParser()
		{
			// Parsing null or empty text is refused before any lexer is created.
			if (String.IsNullOrEmpty(ElementText))
			{
				throw new InvalidOperationException("Cannot create parser if ElementText is null or empty.");
			}

			// Each call builds a new lexer, token stream and parser, so parsers are never shared
			// between parses.
			return new QueryLanguageParser(new Antlr.Runtime.CommonTokenStream(new QueryLanguageLexer(new Antlr.Runtime.ANTLRStringStream(ElementText))))
			       	{
			       		// The custom adaptor creates the typed nodes and fills clause properties
			       		// while the tree is built.
			       		TreeAdaptor = new QueryLanguageTreeAdaptor()
			       	};
		}
	}
	
	#region 003 statement (AstStatement)

	/// <summary>
	/// <para>Class for parsing statement of abstract syntax tree</para>
	/// </summary>
	internal sealed class QueryLanguageStatement : QueryLanguageElement
	{
		public QueryLanguageStatement()
			: base()
		{
		}

		public QueryLanguageStatement(string elementText)
			: base(elementText)
		{
		}

		/// <summary>
		/// Root node of the statement syntax tree
		/// </summary>
		public AstStatement StatementSyntaxTree { get; private set; }

		/// <summary>
		/// Converts the element text into AST
		/// </summary>
		public override void Parse()
		{
			// Assigns the root node created in AstCreator to StatementSyntaxTree
			// If the root node is not AstStatement, AstException is thrown
			QueryLanguageParser.statement_return result = CreateParser().Statement();
			// Parse fails when the root is not a statement node, so StatementSyntaxTree is never
			// null after it returns.
			StatementSyntaxTree = (result.Tree as AstStatement);
			if (StatementSyntaxTree == null)
			{
				throw new AstException("Root node of the AST is not AstStatement object");
			}
		}
	}
	
	#endregion 003 statement (AstStatement)
}
