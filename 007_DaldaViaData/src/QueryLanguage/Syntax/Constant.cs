/*
 * Abstract base of the literal nodes (null, boolean, decimal, guid, string, date, date-time).
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class Constant : Expression
    {
        protected Constant() { }
    }
}
