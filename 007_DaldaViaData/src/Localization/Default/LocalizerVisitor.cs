/*
 * Defines a visitor over the localizer tree. There is one abstract Visit for each localizer kind,
 * and each kind except StringLocalizer also has a PostVisit hook that does nothing by default.
 * LocalizerVisitorBase gives every Visit an empty body, so a subclass only overrides the kinds it
 * cares about.
 */
namespace DaldaVia.Data.Localization.Default
{
    public abstract class LocalizerVisitor
    {
        /// <summary>
        /// ModelElementLocalizer.Accept calls this for its FriendlyName, so every element
        /// localizer's friendly name reaches here.
        /// </summary>
        public abstract void Visit(StringLocalizer stringLocalizer);

        public abstract void Visit(PermissionLocalizer permissionLocalizer);

        /// <summary>
        /// PostVisit is an optional hook and does nothing unless overridden. StringLocalizer is the
        /// only kind with no such hook.
        /// </summary>
        public virtual void PostVisit(PermissionLocalizer permissionLocalizer)
        {
        }

        public abstract void Visit(RelationLocalizer relationLocalizer);

        public virtual void PostVisit(RelationLocalizer relationLocalizer)
        {
        }

        public abstract void Visit(LogicalRelationLocalizer logicalRelationLocalizer);

        public virtual void PostVisit(LogicalRelationLocalizer logicalRelationLocalizer)
        {
        }

        public abstract void Visit(PropertyLocalizer propertyLocalizer);

        public virtual void PostVisit(PropertyLocalizer propertyLocalizer)
        {
        }

        public abstract void Visit(ValidationRuleLocalizer validationRuleLocalizer);

        public virtual void PostVisit(ValidationRuleLocalizer validationRuleLocalizer)
        {
        }

        public abstract void Visit(EntityLocalizer entityLocalizer);

        public virtual void PostVisit(EntityLocalizer entityLocalizer)
        {
        }

        public abstract void Visit(NamedSetDefinitionLocalizer namedSetDefinitionLocalizer);

        public virtual void PostVisit(NamedSetDefinitionLocalizer namedSetDefinitionLocalizer)
        {
        }

        public abstract void Visit(ActionLocalizer actionLocalizer);

        public virtual void PostVisit(ActionLocalizer actionLocalizer)
        {
        }

        public abstract void Visit(EntityViewLocalizer entityViewLocalizer);

        public virtual void PostVisit(EntityViewLocalizer entityViewLocalizer)
        {
        }
    }

    /// <summary>
    /// Turns every abstract Visit into a no-op. PostVisit hooks are inherited unchanged from
    /// LocalizerVisitor and are empty too.
    /// </summary>
    public abstract class LocalizerVisitorBase : LocalizerVisitor
    {
        public override void Visit(StringLocalizer stringLocalizer)
        {
        }

        public override void Visit(PermissionLocalizer permissionLocalizer)
        {
        }

        public override void Visit(RelationLocalizer relationLocalizer)
        {
        }

        public override void Visit(LogicalRelationLocalizer logicalRelationLocalizer)
        {
        }

        public override void Visit(PropertyLocalizer propertyLocalizer)
        {
        }

        public override void Visit(ValidationRuleLocalizer validationRuleLocalizer)
        {
        }

        public override void Visit(EntityLocalizer entityLocalizer)
        {
        }

        public override void Visit(NamedSetDefinitionLocalizer namedSetDefinitionLocalizer)
        {
        }

        public override void Visit(ActionLocalizer actionLocalizer)
        {
        }

        public override void Visit(EntityViewLocalizer entityViewLocalizer)
        {
        }
    }
}
