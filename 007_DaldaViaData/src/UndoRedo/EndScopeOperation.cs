/*
 * Closes a group of edits. Undoing it unwinds the undo stack back to the matching start marker;
 * its redo is empty because BeginScopeOperation.Redo replays through it.
 */
using System;
using System.Linq;

namespace DaldaVia.Data.UndoRedo
{
    public class EndScopeOperation : ScopeOperation
    {
        public override void Undo(ChangeTracker changeTracker)
        {
            var undoOperations = changeTracker.UndoStack.OfType<ScopeOperation>();
            // Mirrors the redo scan: inner EndScope markers raise the level and BeginScope markers
            // lower it, so the BeginScope that brings the level to 0 is the match.
            int nestedScopedLevel = 1;
            BeginScopeOperation nestedBeginScope = null;

            foreach (var operation in undoOperations)
            {
                if (operation is BeginScopeOperation)
                {
                    nestedScopedLevel--;

                    if (nestedScopedLevel == 0)
                    {
                        nestedBeginScope = operation as BeginScopeOperation;
                        break;
                    }
                }

                if (operation is EndScopeOperation)
                {
                    nestedScopedLevel++;
                }
            }

            if (nestedBeginScope != null)
            {
                Operation undoOperation = null;

                while (nestedBeginScope != undoOperation)
                {
                    undoOperation = changeTracker.UndoStack.Pop();
                    changeTracker.RedoStack.Push(undoOperation);
                    // An inner EndScope popped here unwinds its own scope before this loop
                    // continues.
                    undoOperation.Undo(changeTracker);
                }
            }
            else
            {
                // Nothing has been popped when this throws, so both stacks are left unchanged.
                throw new InvalidOperationException("Undo of EndScope could not find a corresponding BeginScope");
            }
        }

        public override void Redo(ChangeTracker changeTracker)
        {
        }
    }
}
