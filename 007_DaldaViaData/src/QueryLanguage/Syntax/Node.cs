/*
 * Root of all syntax nodes; Accept double-dispatches to the visitor's matching method.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Node
    {
        public abstract Node Accept(Visitor visitor);
        protected Node() { }
    }
}
