using System.Linq;
namespace DaldaVia.Data.UndoRedo
{
	/// <summary>
	/// Represents the beginning of scope for grouping operations.
	/// </summary>
	public class BeginScopeOperation : ScopeOperation
	{
		/// <summary>
		/// Undo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Undo(ChangeTracker changeTracker)
		{
            // do nothing
		}

		/// <summary>
		/// Redo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Redo(ChangeTracker changeTracker)
		{
			// Starts at 1 for this BeginScope; each nested BeginScope raises the depth and each
			// EndScope lowers it, so the matching EndScope is the one that brings it to 0.
			int popCount = 1;
			var p = changeTracker.RedoStack.OfType<ScopeOperation>();
			ScopeOperation endScope = null;
			foreach (ScopeOperation o in p)
			{
				if (o is BeginScopeOperation)
					popCount++;

				if (o is EndScopeOperation)
				{
					popCount--;
					if (popCount == 0)
					{
						endScope = o;
						break;
					}
				}
			}

			if (endScope != null)
			{
				Operation currentOperation = null;
				// Pops and redoes everything up to and including the matching EndScope, so the
				// whole group moves back to the undo stack in order.
				while (currentOperation != endScope)
				{
					currentOperation = changeTracker.RedoStack.Pop();
					changeTracker.UndoStack.Push(currentOperation);
					currentOperation.Redo(changeTracker);
				}
			}
			else
			{
				// With no matching EndScope, only the next single operation is redone.
				if (changeTracker.RedoStack.Count > 0)
				{
					Operation currentOperation = changeTracker.RedoStack.Pop();
					changeTracker.UndoStack.Push(currentOperation);
					currentOperation.Redo(changeTracker);
				}
			}
		}
	}

	/// <summary>
	/// Represents the end of a scope for grouping operations.
	/// </summary>
	public class EndScopeOperation : ScopeOperation
	{
		/// <summary>
		/// Undo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Undo(ChangeTracker changeTracker)
		{
			var p = changeTracker.UndoStack.OfType<ScopeOperation>();

			// Mirrors BeginScope redo: walks the undo stack counting nesting to find the
			// BeginScope paired with this EndScope.
			int popCount = 1;
			BeginScopeOperation beginScopeOperation = null;
			foreach (ScopeOperation o in p)
			{
				if (o is BeginScopeOperation)
				{
					popCount--;
					if (popCount == 0)
					{
						beginScopeOperation = o as BeginScopeOperation;
						break;
					}
				}

				if (o is EndScopeOperation)
					popCount++;
			}

			if (beginScopeOperation != null)
			{
				Operation currentOperation = null;
				// Undoes every operation down to and including the matching BeginScope, moving
				// each to the redo stack.
				while (beginScopeOperation != currentOperation)
				{
					currentOperation = changeTracker.UndoStack.Pop();
					changeTracker.RedoStack.Push(currentOperation);
					currentOperation.Undo(changeTracker);
				}
			}
			else
			{
				throw new System.InvalidOperationException("Undo of EndScope could not find a corresponding BeginScope");
			}

		}

		/// <summary>
		/// Redo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Redo(ChangeTracker changeTracker)
		{
		}
	}
}
