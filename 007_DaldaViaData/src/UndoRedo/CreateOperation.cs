/*
 * Undo and redo entry for a newly created object: undo flags it deleted and not new, and redo
 * marks it new again.
 */
namespace DaldaVia.Data.UndoRedo
{
    public class CreateOperation : Operation
    {
        public CreateOperation(EntityObject createdObject)
        {
            this.CreatedObject = createdObject;
        }

        public EntityObject CreatedObject { get; private set; }

        public override void Undo(ChangeTracker changeTracker)
        {
            this.CreatedObject.IsDeleted = true;
            this.CreatedObject.IsNew = false;
        }

        public override void Redo(ChangeTracker changeTracker)
        {
            this.CreatedObject.MarkAsNew(true);
        }
    }
}
