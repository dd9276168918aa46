/*
 * Localizes a relation. It adds a BackReferenceFriendlyName string to the permissioned element
 * data and threads that string through copying, merging, clearing and visitor traversal.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class RelationLocalizer : PermissionedElementLocalizer
    {
        public RelationLocalizer(string name)
            : base(name)
        {
        }

        public RelationLocalizer(RelationLocalizer source)
            : base(source)
        {
            backReferenceFriendlyName = new StringLocalizer(source.backReferenceFriendlyName);
        }

        /// <summary>
        /// The initializer gives every instance its own back-reference string. In the copy
        /// constructor, the body then replaces it with one built from the source's string.
        /// </summary>
        private StringLocalizer backReferenceFriendlyName = new StringLocalizer("BackReferenceFriendlyName");
        public StringLocalizer BackReferenceFriendlyName { get { return backReferenceFriendlyName; } }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            // The back-reference string is visited after the base data and permissions, just
            // before PostVisit.
            visitor.Visit(this.BackReferenceFriendlyName);
            visitor.PostVisit(this);
        }

        public override void MergeFrom(ModelElementLocalizer source)
        {
            base.MergeFrom(source);
            if (source is RelationLocalizer)
            {
                // Merging from a non-relation source merges only the base and permission data.
                this.BackReferenceFriendlyName.MergeFrom((source as RelationLocalizer).BackReferenceFriendlyName);
            }
        }

        public override void RemoveLocalizations()
        {
            base.RemoveLocalizations();

            this.BackReferenceFriendlyName.RemoveAllCultures();
        }

        public override ModelElementLocalizer Clone()
        {
            return new RelationLocalizer(this);
        }
    }
}
