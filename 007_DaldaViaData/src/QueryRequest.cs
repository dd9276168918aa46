/*
 * Wraps one query for later execution. A factory parses query text, or first renders a syntax tree
 * to text, into a statement tree. That tree is stored with optional parameters and settings. The
 * task exposed here is completed by whoever holds the shared completion source.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DaldaVia.Data.Database;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.QueryLanguage.Syntax;

namespace DaldaVia.Data
{
    public class QueryRequest
    {
        internal QueryRequest()
        {
            // QueryTask stays pending until a result, an exception or a cancellation is set on
            // this source, and nothing in this class sets one.
            CompletionSource = new TaskCompletionSource<EntityObject[]>();
        }

        public IEnumerable<QueryParameter> Parameters { get; private set; }
        public SelectSettings Settings { get; set; }
        public SelectCache Cache { get; set; }

        public Task<EntityObject[]> QueryTask
        {
            get
            {
                return CompletionSource.Task;
            }
        }

        public TaskCompletionSource<EntityObject[]> CompletionSource { get; private set; }

        public string QueryTCQL
        {
            get
            {
                // The text is rebuilt from the parsed tree on every read, so it is the tree's
                // rendering rather than the string given to Create.
                return TcqlTreeTranslator.ConvertToString(AstStatement, false);
            }
        }

        internal AstStatement AstStatement { get; private set; }

        public static QueryRequest Create(string query, IEnumerable<QueryParameter> parameters = null, SelectSettings settings = null)
        {
            var queryStatement = new QueryLanguageStatement(query);
            queryStatement.Parse();

            return new QueryRequest()
            {
                AstStatement = queryStatement.StatementSyntaxTree,
                Parameters = parameters,
                Settings = settings
            };
        }

        public static QueryRequest Create(Query queryAST, IEnumerable<QueryParameter> parameters = null, SelectSettings settings = null)
        {
            var syntaxTranslator = new SyntaxASTToTCQL();
            // The visitor renders the tree as query text, and the string overload then parses that
            // text again, so both factories end in the same parsed form.
            queryAST.Accept(syntaxTranslator);

            return Create(syntaxTranslator.Result, parameters, settings);
        }

        public static QueryParameter Parameter(string name, object value)
        {
            return new QueryParameter(name, value);
        }
    }
}
