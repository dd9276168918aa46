/*
 * Declares one abstract Visit overload per model element kind, so every concrete visitor must
 * handle every kind. The compile-time type of the argument picks the overload. A new element kind
 * needs an overload here and an implementation in each subclass.
 */
namespace DaldaVia.Data.DataModel
{
    public abstract class ModelElementVisitor
    {
        public abstract void Visit(Culture culture);
        public abstract void Visit(Triggers.Trigger trigger);
        public abstract void Visit(NamedSetDefinition namedSetDefinition);

        public abstract void Visit(ModelEntityInterface modelEntityInterface);
        /// <summary>
        /// Takes the shared entity base, so one method covers every entity subclass passed with
        /// that static type.
        /// </summary>
        public abstract void Visit(ModelEntityBase modelEntityBase);
        public abstract void Visit(ValidationRule validationRule);
        public abstract void Visit(Security.Permission permission);
        public abstract void Visit(ModelProperty property);
        public abstract void Visit(Relation relation);
        public abstract void Visit(LogicalRelation logicalRelation);
        public abstract void Visit(Model model);
        public abstract void Visit(EntityView entityView);

        public abstract void Visit(Actions.ModelAction modelAction);
    }
}
