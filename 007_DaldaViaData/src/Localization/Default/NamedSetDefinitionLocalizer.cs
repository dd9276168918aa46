/*
 * Localizes a named set definition with nothing beyond the shared element data. Clone copies it
 * through the copy constructor, and Accept wraps the base traversal between Visit and PostVisit.
 */
namespace DaldaVia.Data.Localization.Default
{
    public class NamedSetDefinitionLocalizer : ModelElementLocalizer
    {
        public NamedSetDefinitionLocalizer(string name)
            : base(name)
        {
        }

        public NamedSetDefinitionLocalizer(NamedSetDefinitionLocalizer source)
            : base(source)
        {
        }

        public override ModelElementLocalizer Clone()
        {
            return new NamedSetDefinitionLocalizer(this);
        }

        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            visitor.PostVisit(this);
        }
    }
}
