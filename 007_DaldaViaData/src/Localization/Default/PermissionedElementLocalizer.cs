/*
 * Abstract base for localizers that own a collection of permission localizers keyed by name;
 * PropertyLocalizer and RelationLocalizer derive from it. Accept traverses the base data and then
 * the permissions. Derived classes add their own Visit and PostVisit calls around this.
 */
namespace DaldaVia.Data.Localization.Default
{
    public abstract class PermissionedElementLocalizer : ModelElementLocalizer
    {
        public PermissionedElementLocalizer(string name)
            : base(name)
        {
            permissions = new LocalizerCollection<PermissionLocalizer>();
        }

        public PermissionedElementLocalizer(PermissionedElementLocalizer source)
            : base(source)
        {
            // The copy constructor builds a new collection from the source's permissions instead
            // of sharing the source's collection object.
            permissions = new LocalizerCollection<PermissionLocalizer>(source.permissions);
        }

        private LocalizerCollection<PermissionLocalizer> permissions;
        public LocalizerCollection<PermissionLocalizer> Permissions { get { return permissions; } }

        public override void Accept(LocalizerVisitor visitor)
        {
            base.Accept(visitor);
            this.permissions.Accept(visitor);
        }

        public override void MergeFrom(ModelElementLocalizer source)
        {
            base.MergeFrom(source);
            if (source is PermissionedElementLocalizer)
            {
                // Permissions merge only when the source also carries permissions. Otherwise, only
                // the base data is merged.
                this.permissions.MergeFrom((source as PermissionedElementLocalizer).permissions);
            }
        }

        public override void RemoveLocalizations()
        {
            base.RemoveLocalizations();

            // Clears each permission's text but leaves the permission entries in the collection.
            foreach (var permission in this.Permissions)
            {
                permission.RemoveLocalizations();
            }
        }
    }
}
