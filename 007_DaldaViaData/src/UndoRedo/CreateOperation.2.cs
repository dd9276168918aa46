namespace DaldaVia.Data.UndoRedo
{
	/// <summary>
	/// Represents any operation where an EntityObject is created.
	/// </summary>
	public class CreateOperation : Operation
	{
		/// <summary>
		/// Initializes a new instance of the CreateOperation class.
		/// </summary>
		/// <param name="createdObject">The EntityObject.</param>
		public CreateOperation(EntityObject createdObject)
		{
			CreatedObject = createdObject;
		}

		#region EntityObject

		/// <summary>
		/// Gets the EntityObject
		/// </summary>
		public EntityObject CreatedObject { get; private set; }

		#endregion
        
		/// <summary>
		/// Undo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Undo(ChangeTracker changeTracker)
		{
			// Clearing IsNew marks the undone creation as deleted without it being treated as a
			// pending insert.
			CreatedObject.IsDeleted = true;
			CreatedObject.IsNew = false;
		}

		/// <summary>
		/// Redo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Redo(ChangeTracker changeTracker)
		{
			// Redo re-marks the entity as new rather than restoring the earlier flags.
			CreatedObject.MarkAsNew(true);
		}
	}
}
