/*
 * Parses element text as a nested statement and keeps the resulting syntax tree in
 * StatementSyntaxTree, which stays null until Parse succeeds.
 */
namespace DaldaVia.Data.QueryLanguage
{
    internal sealed class NestedQueryLanguageStatement : QueryLanguageElement
    {
        #region Constructors

        public NestedQueryLanguageStatement()
        {
        }

        public NestedQueryLanguageStatement(string elementText)
            : base(elementText)
        {
        }

        #endregion

        /// <summary>
        /// Gets the syntax tree.
        /// </summary>
        public AstStatement StatementSyntaxTree { get; private set; }

        /// <summary>
        /// Analyses the query language statement and creates a syntax tree.
        /// </summary>
        public override void Parse()
        {
            // A parser over the element text is run with its nested-statement rule.
            QueryLanguageParser.nestedStatement_return statement = CreateParser().NestedStatement();

            StatementSyntaxTree = statement.Tree as AstStatement;
            // Any other root type is rejected, leaving the property null instead of holding a tree
            // of the wrong kind.
            if (StatementSyntaxTree == null)
            {
                throw new AstException("Root node of the AST is not AstStatement object");
            }
        }
    }
}
