/*
 * Represents an entity view's texts, which are only the name and permission texts inherited from
 * PermissionedElementLocalizer; this class adds copying and a visitor bracket.
 */
namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Represents all localized strings for a specific entity view.
    /// </summary>
    public class EntityViewLocalizer : PermissionedElementLocalizer
    {
        /// <summary>
        /// Constructs a new isntance of the <see cref="EntityViewLocalizer"/> class with the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The <see cref="string"/> containing the unique name of the new <see cref="EntityViewLocalizer"/> instance instance.</param>
        public EntityViewLocalizer(string name) : base(name)
        { }

        /// <summary>
        /// Constructs a new instance of the <see cref="EntityViewLocalizer"/> class based on the specified <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The orginal <see cref="EntityViewLocalizer"/> instance/</param>
        public EntityViewLocalizer(EntityViewLocalizer source) : base(source)
        { }

        /// <summary>
        /// Clones the localizer.
        /// </summary>
        /// <returns>A clone of the current <see cref="EntityViewLocalizer"/> instance.</returns>
        public override ModelElementLocalizer Clone()
        {
            // Cloning goes through the copy constructor, so the result is an EntityViewLocalizer
            // and not the base type.
            return new EntityViewLocalizer(this);
        }

        /// <summary>
        /// Accepts the specified <paramref name="visitor"/> and passes it down to contained localizers.
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(LocalizerVisitor visitor)
        {
            // Visit comes before the inherited texts are visited and PostVisit after them, the
            // same bracket EntityLocalizer uses, but with no child collections in between.
            visitor.Visit(this);

            base.Accept(visitor);

            visitor.PostVisit(this);
        }
    }
}
