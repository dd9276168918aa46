namespace DaldaVia.Data.UndoRedo
{
    /// <summary>
    /// Represents any operation where an entity will be deleted. It is assumed that all operations in between the
    /// delete operation and the creation of the entity have already been rolled back.
    /// </summary>
    public class DeleteOperation : Operation
    {
        /// <summary>
        /// Initializes a new instance of the DeleteOperation class.
        /// </summary>
        /// <param name="deleted">The entity to be marked deleted. Passing a null value will cause an exception to be thrown.</param>
        public DeleteOperation(EntityObject deleted)
        {
            this.Deleted = deleted;
            // Captured before deletion so undo can restore whether the entity had not yet been
            // persisted; a null entity throws here.
            this.WasNew = deleted.IsNew;
        }

        #region Deleted

        /// <summary>
        /// Gets the Deleted entity.
        /// </summary>
        public EntityObject Deleted { get; private set; }

        #endregion

        #region WasNew

        /// <summary>
        /// Gets a value indicating whether the operation was new (Hasn't been persisted).
        /// </summary>
        public bool WasNew { get; private set; }

        #endregion

        /// <summary>
        /// Undo the operation.
        /// </summary>
        /// <param name="changeTracker">The ChangeTracker.</param>
        public override void Undo(ChangeTracker changeTracker)
        {
            // Restores flags directly instead of calling MarkAsDeleted's inverse, relying on later
            // operations already being rolled back.
            Deleted.IsDeleted = false;
            Deleted.IsNew = this.WasNew;
        }

        /// <summary>
        /// Redo the operation.
        /// </summary>
        /// <param name="changeTracker">The ChangeTracker.</param>
        public override void Redo(ChangeTracker changeTracker)
        {
            Deleted.MarkAsDeleted();
        }
    }
}
