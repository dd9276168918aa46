/*
 * Localizer for an entity view. It holds only what PermissionedElementLocalizer provides, and it
 * adds copying plus a visitor pass that wraps the base traversal between Visit and PostVisit.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class EntityViewLocalizer : PermissionedElementLocalizer
    {
        public EntityViewLocalizer(string name)
            : base(name)
        {
        }

        public EntityViewLocalizer(EntityViewLocalizer source)
            : base(source)
        {

        }

        public override ModelElementLocalizer Clone()
        {
            return new EntityViewLocalizer(this);
        }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            visitor.PostVisit(this);
        }
    }
}
