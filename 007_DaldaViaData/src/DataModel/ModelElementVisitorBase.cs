/*
 * Implements every Visit overload as an empty method, giving a visitor that does nothing until
 * subclassed. A subclass overrides only the kinds it cares about, and kinds it does not override
 * are silently ignored. Unlike the abstract base, it needs no method for every kind, and unlike
 * the delegate visitor it needs no handler assignment.
 */
namespace DaldaVia.Data.DataModel
{
    public class ModelElementVisitorBase : ModelElementVisitor
    {

        public override void Visit(Culture culture)
        {
        }

        public override void Visit(Triggers.Trigger trigger)
        {
        }

        public override void Visit(NamedSetDefinition namedSetDefinition)
        {
        }

        public override void Visit(ModelEntityInterface modelEntityInterface)
        {
        }

        public override void Visit(ModelEntityBase modelEntityBase)
        {
        }
        public override void Visit(ValidationRule validationRule)
        {
        }
        public override void Visit(Security.Permission permission)
        {
        }
        public override void Visit(ModelProperty property)
        {
        }        
        public override void Visit(Relation relation)
        {
        }
        public override void Visit(LogicalRelation logicalRelation)
        {
        }
        /// <summary>
        /// Does nothing with the model's children, so an override that needs them must walk them
        /// itself.
        /// </summary>
        public override void Visit(Model model)
        {
        }
        public override void Visit(EntityView entityView)
        {
        }

        public override void Visit(Actions.ModelAction modelAction)
        {
        }
    }
}
