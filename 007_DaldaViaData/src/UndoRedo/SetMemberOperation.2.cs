namespace DaldaVia.Data.UndoRedo
{
	/// <summary>
	/// Represents an operation that sets the member of an entity.
	/// </summary>
	public class SetMemberOperation : Operation
	{
		/// <summary>
		/// Initializes a new instance of the SetMemberOperation class.
		/// </summary>
		/// <param name="propertyName">The property name for the member being set.</param>
		/// <param name="targetEntity">The entity who's member will be set.</param>
		/// <param name="previousValue">The previous memeber value. This is used for undo.</param>
		/// <param name="currentValue">The current value. This is used for redo.</param>
		public SetMemberOperation(string propertyName, EntityObject targetEntity, object previousValue, object currentValue)
		{
			PropertyName = propertyName;
			PreviousValue = previousValue;
			CurrentValue = currentValue;
			TargetEntity = targetEntity;
		}

		#region PropertyName

		/// <summary>
		/// Gets the entity property name.
		/// </summary>
		public string PropertyName { get; private set; }

		#endregion

		#region PreviousValue

		/// <summary>
		/// Gets the property previous value.
		/// </summary>
		public object PreviousValue { get; private set; }

		#endregion

		#region CurrentValue

		/// <summary>
		/// Gets the property current value.
		/// </summary>
		public object CurrentValue { get; private set; }

		#endregion

		#region TargetEntity

		/// <summary>
		/// Gets the target entity.
		/// </summary>
		public EntityObject TargetEntity { get; private set; }

		#endregion

		/// <summary>
		/// Undo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Undo(ChangeTracker changeTracker)
		{
			TargetEntity.SetMember(PropertyName, this.PreviousValue);
		}

		/// <summary>
		/// Redo the operation.
		/// </summary>
		/// <param name="changeTracker">The ChangeTracker.</param>
		public override void Redo(ChangeTracker changeTracker)
		{
			TargetEntity.SetMember(PropertyName, this.CurrentValue);
		}

		/// <summary>
		/// Attempts to perform a merge of the incoming operation with the current operation. This will work if the available target entity and member names are equal, 
		/// unioning properties of the incoming operation to the new operation.
		/// </summary>
		/// <param name="newerOperation">The newer operation.</param>
		/// <param name="changeTracker">The ChangeTracker.</param>
		/// <returns>Returns true if merge operation is approved, else returns false.</returns>
		public override bool TryMerge(Operation newerOperation, ChangeTracker changeTracker)
		{
			var newerSetMemberOperation = newerOperation as SetMemberOperation;
			// Merges only consecutive sets of the same property on the same entity instance
			// (reference equality), so repeated edits collapse into one undo step.
			if (newerSetMemberOperation != null && TargetEntity == newerSetMemberOperation.TargetEntity && PropertyName == newerSetMemberOperation.PropertyName)
			{
				// Consume the newer SetMemberOperation by updating the CurrentValue 
				CurrentValue = newerSetMemberOperation.CurrentValue;

				// If the merge results in no operation (PreviousValue == CurrentValue), then remove the previous operation
				if (object.Equals(CurrentValue, PreviousValue))
				{
					// this will effectively remove the original setmember operation
					changeTracker.UndoStack.Pop();
					// Refreshes can-undo and can-redo state because the stack just shrank.
					changeTracker.UpdateAllCanStates();
				}

				// Returns true even when the operation was removed, so the newer operation is not
				// pushed either.
				return true;
			}

			return false;
		}
	}
}
