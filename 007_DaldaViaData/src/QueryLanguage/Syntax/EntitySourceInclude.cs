/*
 * Abstract base of the includes of an entity source (relation and conditional back-reference).
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class EntitySourceInclude : Node
    {
        protected EntitySourceInclude() { }
    }
}
