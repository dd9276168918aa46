/*
 * Marks the start of a group of edits that are undone and redone together. Undo is left to the
 * matching end marker, while redo here replays every entry up to and including that marker.
 */
using System.Linq;

namespace DaldaVia.Data.UndoRedo
{
    public class BeginScopeOperation : ScopeOperation
    {
        /// <summary>
        /// Empty because EndScopeOperation.Undo unwinds the whole scope, including this marker.
        /// </summary>
        public override void Undo(ChangeTracker changeTracker)
        {
        }

        public override void Redo(ChangeTracker changeTracker)
        {
            // Level 1 stands for this scope. Each inner BeginScope raises the level, each EndScope
            // lowers it, and the EndScope that brings it to 0 is the match. For redo entries
            // Begin, End, End the levels go 2, 1, 0.
            int nestedScopedLevel = 1;
            var undoOperations = changeTracker.RedoStack.OfType<ScopeOperation>();
            ScopeOperation nestedEndScope = null;

            foreach (var operation in undoOperations)
            {
                if (operation is BeginScopeOperation)
                {
                    nestedScopedLevel++;
                }

                if (operation is EndScopeOperation)
                {
                    nestedScopedLevel--;

                    if (nestedScopedLevel == 0)
                    {
                        nestedEndScope = operation;
                        break;
                    }
                }
            }

            if (nestedEndScope != null)
            {
                Operation redoOperation = null;

                while (nestedEndScope != redoOperation)
                {
                    redoOperation = changeTracker.RedoStack.Pop();
                    changeTracker.UndoStack.Push(redoOperation);
                    // An inner BeginScope popped here redoes its own scope first, so this loop
                    // continues after that scope's end.
                    redoOperation.Redo(changeTracker);
                }
            }
            else
            {
                // When no matching end marker is found, only the next single operation is redone.
                if (changeTracker.RedoStack.Count > 0)
                {
                    var redoOperation = changeTracker.RedoStack.Pop();
                    changeTracker.UndoStack.Push(redoOperation);
                    redoOperation.Redo(changeTracker);
                }
            }
        }
    }
}
