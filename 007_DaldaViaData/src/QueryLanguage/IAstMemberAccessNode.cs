/*
 * A member read inside a query or expression: a plain member access (Alias.Relation.Member) or an
 * environment access (Environment.Source.Member).
 */
namespace DaldaVia.Data.QueryLanguage
{
    public interface IAstMemberAccessNode
    {
        string Source { get; }

        string[] RelationReferencePath { get; }

        string Member { get; }

        bool IsRelation { get; }

        bool IsEnvironmentAccess { get; }
    }
}
