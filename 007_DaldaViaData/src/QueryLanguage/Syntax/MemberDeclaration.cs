/*
 * Abstract base for the members listed in a new-with projection.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public abstract class MemberDeclaration : Node
    {
        protected MemberDeclaration()
        {
        }
    }
}
