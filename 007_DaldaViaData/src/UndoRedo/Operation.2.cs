namespace DaldaVia.Data.UndoRedo
{
	/// <summary>
	/// base class for operations used with ChangeTracker.
	/// </summary>
	public abstract class Operation
	{
		#region Operation Methods

		/// <summary>
		/// Undo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public abstract void Undo(ChangeTracker changeTracker);

		/// <summary>
		/// Redo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public abstract void Redo(ChangeTracker changeTracker);

		/// <summary>
		/// Attempts to perform a merge of the incoming operation with the current operation. This will work, 
		/// unioning properties of the incoming operation to the new operation.
		/// </summary>
		/// <param name="newOperation">The newOperation (the incoming operation).</param>
		/// <param name="changeTracker">The ChangeTracker.</param>
		/// <returns>returns true if merge is successful, else returns false.</returns>
		public virtual bool TryMerge(Operation newOperation, ChangeTracker changeTracker)
		{
			// Default refuses merging, so each operation stays a separate undo step unless a
			// subclass overrides this.
			return false;
		}
		#endregion
	}
}
