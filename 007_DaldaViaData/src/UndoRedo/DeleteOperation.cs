/*
 * Undo and redo entry for a deleted object.
 */
namespace DaldaVia.Data.UndoRedo
{
    public class DeleteOperation : Operation
    {
        public DeleteOperation(EntityObject deleted)
        {
            Deleted = deleted;
            // IsNew is read at construction and restored on undo, so undoing the deletion of an
            // unsaved object leaves it new.
            WasNew = deleted.IsNew;
        }

        public override void Undo(ChangeTracker changeTracker)
        {
            this.Deleted.IsDeleted = false;
            this.Deleted.IsNew = WasNew;
        }

        public override void Redo(ChangeTracker changeTracker)
        {
            this.Deleted.MarkAsDeleted();
        }

        public EntityObject Deleted { get; private set; }

        public bool WasNew { get; private set; }
    }
}
