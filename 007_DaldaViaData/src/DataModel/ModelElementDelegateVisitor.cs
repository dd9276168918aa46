/*
 * Turns the visitor into per-kind callbacks: each Visit overload passes the element to the
 * matching Action property. A caller can assign only the handlers it needs and leave the rest
 * null. A null handler makes that visit a no-op instead of an error. Because the handlers are
 * settable properties, one instance can be rewired between traversals.
 */
using System;

namespace DaldaVia.Data.DataModel
{
    public class ModelElementDelegateVisitor : ModelElementVisitor
    {
        
        public Action<Culture> OnCulture { get; set; }
        public Action<Triggers.Trigger> OnTrigger { get; set; }
        public Action<NamedSetDefinition>  OnNamedSetDefinition { get; set; }

        public Action<ModelEntityInterface> OnModelEntityInterface { get; set; }
        public Action<ModelEntityBase> OnModelEntityBase { get; set; }
        public Action<ValidationRule> OnValidationRule { get; set; }
        public Action<Security.Permission> OnPermission { get; set; }
        public Action<ModelProperty> OnModelProperty { get; set; }
        public Action<Relation> OnRelation { get; set; }
        public Action<LogicalRelation> OnLogicalRelation { get; set; }
        public Action<Model> OnModel { get; set; }
        public Action<EntityView> OnEntityView { get; set; }
        public Action<Actions.ModelAction> OnModelAction { get; set; }

        public override void Visit(Culture culture)
        {
            // The null test is what lets kinds stay unhandled, since invoking a null delegate
            // would throw NullReferenceException; every overload below follows the same pattern.
            if (OnCulture != null) OnCulture(culture);
        }

        public override void Visit(Triggers.Trigger trigger)
        {
            if (OnTrigger != null) OnTrigger(trigger);
        }

        public override void Visit(NamedSetDefinition namedSetDefinition)
        {
            if (OnNamedSetDefinition != null) OnNamedSetDefinition(namedSetDefinition);
        }

        public override void Visit(ModelEntityInterface modelEntityInterface)
        {
            if (OnModelEntityInterface != null) OnModelEntityInterface(modelEntityInterface);
        }

        public override void Visit(ModelEntityBase modelEntityBase)
        {
            // No narrower overload exists for entity subclasses, so an entity whose static type is
            // ModelEntityBase or a subclass such as ModelEntity lands here when overload
            // resolution picks this method.
            if (OnModelEntityBase != null) OnModelEntityBase(modelEntityBase);
        }
        public override void Visit(ValidationRule validationRule)
        {
            if (OnValidationRule != null) OnValidationRule(validationRule);
        }
        public override void Visit(Security.Permission permission)
        {
            if (OnPermission != null) OnPermission(permission);
        }
        public override void Visit(ModelProperty property)
        {
            if (OnModelProperty != null) OnModelProperty(property);
        }        
        public override void Visit(Relation relation)
        {
            if (OnRelation != null) OnRelation(relation);
        }
        public override void Visit(LogicalRelation logicalRelation)
        {
            if (OnLogicalRelation != null) OnLogicalRelation(logicalRelation);
        }
        public override void Visit(Model model)
        {
            // Only the model element itself is reported; nothing here walks its entities or other
            // children, so any descent has to come from the caller or the elements.
            if (OnModel != null) OnModel(model);
        }
        public override void Visit(EntityView entityView)
        {
            if (OnEntityView != null) OnEntityView(entityView);
        }

        public override void Visit(Actions.ModelAction modelAction)
        {
            if (OnModelAction != null) OnModelAction(modelAction);
        }
    }
}
