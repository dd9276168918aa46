/*
 * Abstract base of every syntax node that yields a value: constants, member accesses, parameters,
 * operators, function calls, sets and subqueries.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Expression : Node
    {
        protected Expression() { }
    }
}
