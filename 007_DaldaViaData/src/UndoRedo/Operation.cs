/*
 * Base for undoable edits. By default TryMerge returns false, so an operation absorbs no later
 * one.
 */
namespace DaldaVia.Data.UndoRedo
{
    public abstract class Operation
    {
        public abstract void Undo(ChangeTracker changeTracker);

        public abstract void Redo(ChangeTracker changeTracker);

        public virtual bool TryMerge(Operation newOperation, ChangeTracker changeTracker)
        {
            return false;
        }
    }
}
