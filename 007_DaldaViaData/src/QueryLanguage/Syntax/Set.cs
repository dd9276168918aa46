/*
 * Abstract base for set expressions, both explicit and named.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Set : Expression
    {
        protected Set() { }
    }
}
