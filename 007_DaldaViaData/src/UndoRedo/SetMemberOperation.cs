/*
 * Records one member write with its old and new values. Undo and redo write those values back
 * through the entity's SetMember, and repeated writes to the same member merge into one entry.
 */
namespace DaldaVia.Data.UndoRedo
{
    public class SetMemberOperation : Operation
    {
        public SetMemberOperation(string propertyName, EntityObject targetEntity, object previousValue, object currentValue)
        {
            this.PropertyName = propertyName;
            this.PreviousValue = previousValue;
            this.CurrentValue = currentValue;
            this.TargetEntity = targetEntity;
        }

        public string PropertyName { get; private set; }
        public object PreviousValue { get; private set; }
        public object CurrentValue { get; private set; }
        public EntityObject TargetEntity { get; private set; }

        public override void Undo(ChangeTracker changeTracker)
        {
            this.TargetEntity.SetMember(this.PropertyName, PreviousValue);
        }

        public override void Redo(ChangeTracker changeTracker)
        {
            this.TargetEntity.SetMember(this.PropertyName, CurrentValue);
        }

        /// <summary>
        /// Merges only when the entity (compared with ==) and the property name match; the older
        /// entry keeps its PreviousValue and takes the newer CurrentValue.
        /// </summary>
        public override bool TryMerge(Operation newerOperation, ChangeTracker changeTracker)
        {
            var setMemberOperation = newerOperation as SetMemberOperation;
            if (setMemberOperation != null &&
                this.TargetEntity == setMemberOperation.TargetEntity &&
                this.PropertyName == setMemberOperation.PropertyName)
            {
                this.CurrentValue = setMemberOperation.CurrentValue;

                // We need to check if we merge to the same value so that the object reports that it is unchanged 
                if (object.Equals(this.CurrentValue, this.PreviousValue))
                {
                    // Example: A to B followed by B to A merges to A to A, so the top undo entry
                    // is popped and UpdateAllCanStates is called.
                    changeTracker.UndoStack.Pop();
                    changeTracker.UpdateAllCanStates();
                }

                // Returns true even when the merge removed the entry, which reports that the newer
                // operation was absorbed.
                return true;
            }

            return false;
        }
    }
}
