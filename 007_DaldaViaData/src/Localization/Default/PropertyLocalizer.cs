/*
 * Localizes a model property: a permissioned element with no extra strings. Accept brackets base
 * and permission traversal with Visit and PostVisit.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class PropertyLocalizer : PermissionedElementLocalizer
    {
        public PropertyLocalizer(string name)
            : base(name)
        {
        }

        public PropertyLocalizer(PropertyLocalizer source)
            : base(source)
        {
        }

        public override ModelElementLocalizer Clone()
        {
            return new PropertyLocalizer(this);
        }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            visitor.PostVisit(this);
        }
    }
}
