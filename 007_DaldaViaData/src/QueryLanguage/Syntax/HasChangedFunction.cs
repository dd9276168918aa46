/*
 * Syntax node for the sync change-check call: an alias plus three argument expressions (last-sent
 * anchor, current version, replica id), none of them checked for null.
 */
namespace DaldaVia.Data.QueryLanguage.Syntax
{
    public class HasChangedFunction : Expression
    {
        public HasChangedFunction(string alias, Expression lastSentAnchor, Expression currentVersion, Expression replicaId)
        {
            this.Alias = alias;
            this.LastSentAnchor = lastSentAnchor;
            this.CurrentVersion = currentVersion;
            this.ReplicaId = replicaId;
        }

        public string Alias { get; private set; }

        public Expression LastSentAnchor { get; private set; }

        public Expression CurrentVersion { get; private set; }

        public Expression ReplicaId { get; private set; }

        /// <summary>
        /// Dispatches to VisitHasChangedFunction, where Modifier rebuilds the node, keeping Alias,
        /// if any of the three arguments is replaced.
        /// </summary>
        public override Node Accept(Visitor visitor)
        {
            return visitor.VisitHasChangedFunction(this);
        }
    }
}
