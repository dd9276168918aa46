/*
 * Abstract base for the sources a query reads from.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class QuerySource : Node
    {
        protected QuerySource()
        {
        }
    }
}
