using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaldaVia.Data.Properties;
using DaldaVia.Data.UndoRedo;

namespace DaldaVia.Data
{
    /// <summary>
    /// Tracks all the objects updates, additions, deletions within the service-side context and this tracked objects are used when saving the changes.
    /// </summary>
    public class ChangeTracker
    {
        /// <summary>
        /// Tracked objects keyed by their object uuid.
        /// </summary>
        private Dictionary<Guid, EntityObject> trackedObjects;

        /// <summary>
        /// Set while Undo or Redo runs, so the property changes and adds they cause are not
        /// recorded as new operations.
        /// </summary>
        private bool undoRedoInProgress = false;
        private bool canUndo = false;
        private bool canRedo = false;
        private bool canEndScope = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeTracker"/> class.
        /// </summary>
        public ChangeTracker()
        {
            this.trackedObjects = new Dictionary<Guid, EntityObject>();
            this.UndoStack = new Stack<Operation>();
            this.RedoStack = new Stack<Operation>();
        }

        /// <summary>
        /// Occurs when the value of canUndo changes.
        /// </summary>
        public event EventHandler CanUndoChanged;

        /// <summary>
        /// Occurs when the value of canRedo changes.
        /// </summary>
        public event EventHandler CanRedoChanged;

        /// <summary>
        /// Occurs when the value of canEndScope changes.
        /// </summary>
        public event EventHandler CanEndScopeChanged;

        /// <summary>
        /// Gets the objects which are tracked by this change tracker.
        /// </summary>
        public IEnumerable<EntityObject> TrackedObjects { get { return trackedObjects.Values; } }
        /// <summary>
        /// Undo stack.
        /// </summary>
        public Stack<Operation> UndoStack { get; private set; }
        /// <summary>
        /// Redo stack.
        /// </summary>
        public Stack<Operation> RedoStack { get; private set; }

        /// <summary>
        /// Pairs of object and property name whose next change notification is dropped. Only the
        /// head of the queue is compared, and it is dequeued by any recorded change, matching or
        /// not.
        /// </summary>
        private Queue<Tuple<EntityObject, string>> changesToSkip = new Queue<Tuple<EntityObject, string>>();

        /// <summary>
        /// Gets a value indicating whether undo is possible.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return this.canUndo;
            }
            // Raises CanUndoChanged only on an actual transition, so listeners are not flooded by
            // repeated updates.
            private set
            {
                if (this.canUndo != value)
                {
                    this.canUndo = value;
                    this.OnCanUndoChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether redo is possible.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return this.canRedo;
            }
            private set
            {
                if (this.canRedo != value)
                {
                    this.canRedo = value;
                    this.OnCanRedoChanged();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether can end scope.
        /// </summary>
        public bool CanEndScope
        {
            get
            {
                return this.canEndScope;
            }
            private set
            {
                if (this.canEndScope != value)
                {
                    this.canEndScope = value;
                    this.OnCanEndScopeChanged();
                }
            }
        }

        /// <summary>
        /// Clears all undo and redo stack entries.
        /// </summary>
        public void ClearUndoRedoStacks()
        {
            UndoStack.Clear();
            RedoStack.Clear();
            this.UpdateAllCanStates();
        }

        /// <summary>
        /// Start tracking the specified entity object.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        public void Add(EntityObject entityObject)
        {
            EntityObject addedObject;
            // Duplicates are detected by ObjectUuid, not by reference, so a second instance with
            // the same id is also rejected.
            if (trackedObjects.TryGetValue(entityObject.ObjectUuid, out addedObject))
            {
                throw new ArgumentException(Resource.ChangeTracker_SameInstanceTracked);
            }
            trackedObjects.Add(entityObject.ObjectUuid, entityObject);
            entityObject.PropertyChanged += TrackedObjectChanged;
            // Only new objects get a CreateOperation; loading existing records adds nothing to
            // undo. Any new operation invalidates the redo history.
            if (!this.undoRedoInProgress && entityObject.IsNew)
            {
                this.UndoStack.Push(new CreateOperation(entityObject));
                this.RedoStack.Clear();
                this.UpdateAllCanStates();
            }
        }

        /// <summary>
        /// Start tracking the specified entity objects.
        /// </summary>
        /// <param name="entityObjects">The entity objects.</param>
        public void Add(IEnumerable<EntityObject> entityObjects)
        {
            // Every item is checked before any is added, so a duplicate leaves the tracker
            // unchanged. Duplicates inside the list itself are not caught here and throw from the
            // single Add partway through.
            if (entityObjects.Any(e => trackedObjects.ContainsKey(e.ObjectUuid)))
            {
                throw new ArgumentException(Resource.ChangeTracker_SameKey);
            }

            // The batch of creations is wrapped in one scope so a single Undo reverts all of them;
            // with no new objects, no scope is opened.
            bool startScope = entityObjects.Any(eo => eo.IsNew);
            if (startScope)
            {
                this.BeginScope();
            }

            foreach (var eo in entityObjects)
            {
                this.Add(eo);
            }

            if (startScope)
            {
                this.EndScope();
            }
        }

        /// <summary>
        /// End tracking the specified entity object.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        public void Remove(EntityObject entityObject)
        {
            // Unsubscribing before removal stops further changes on this object from landing on
            // the undo stack. Undo and redo entries that refer to it are left in place.
            entityObject.PropertyChanged -= TrackedObjectChanged;
            trackedObjects.Remove(entityObject.ObjectUuid);
        }

        /// <summary>
        /// End tracking the specified entity objects.
        /// </summary>
        /// <param name="entityObjects">The entity objects.</param>
        public void Remove(IEnumerable<EntityObject> entityObjects)
        {
            foreach (var eo in entityObjects)
            {
                eo.PropertyChanged -= TrackedObjectChanged;
                trackedObjects.Remove(eo.ObjectUuid);
            }
        }

        /// <summary>
        /// Clears all tracked, undone and redone objects.
        /// </summary>
        public void Clear()
        {
            // Handlers are detached first; otherwise cleared objects would keep pushing operations
            // into the emptied stacks.
            foreach (EntityObject eo in trackedObjects.Values)
            {
                eo.PropertyChanged -= TrackedObjectChanged;
            }
            trackedObjects.Clear();
            UndoStack.Clear();
            RedoStack.Clear();
            changesToSkip.Clear();
            this.UpdateAllCanStates();
        }

        /// <summary>
        /// Check all tracked objects if anything is dirty to decide whether save is needed or not.
        /// </summary>
        /// <returns>True if there is at least one entity object tracked by a change tracker is dirty.</returns>
        public bool HasChanges()
        {
            // The null check cannot fail, because the field is set in the constructor and never
            // reassigned.
            if (trackedObjects != null && trackedObjects.Any(t => t.Value.IsNew || t.Value.IsChanged || t.Value.IsDeleted))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Undo last operation in Undo stack.
        /// </summary>
        public void Undo()
        {
            if (this.CanUndo)
            {
                this.undoRedoInProgress = true;
                // The operation moves to the other stack before it runs, so the stacks are already
                // updated while op.Undo executes. If it throws, undoRedoInProgress stays true and
                // later changes are no longer recorded.
                Operation op = this.UndoStack.Pop();
                this.RedoStack.Push(op);
                op.Undo(this);
                this.UpdateAllCanStates();
                this.undoRedoInProgress = false;
            }
        }

        /// <summary>
        /// Redo last operation in Redo stack.
        /// </summary>
        public void Redo()
        {
            if (this.CanRedo)
            {
                this.undoRedoInProgress = true;
                Operation op = this.RedoStack.Pop();
                this.UndoStack.Push(op);
                op.Redo(this);
                this.UpdateAllCanStates();
                this.undoRedoInProgress = false;
            }
        }

        /// <summary>
        /// Indicates the start of a operation scope for the undo/redo stack.
        /// </summary>
        public void BeginScope()
        {
            // Opening a scope counts as a new user action, so the redo history is discarded.
            this.UndoStack.Push(new BeginScopeOperation());
            this.RedoStack.Clear();
            this.UpdateAllCanStates();
        }

        /// <summary>
        /// Indicates the end of a operation scope for the undo/redo stack.
        /// </summary>
        /// <remarks>For BeginScope EndScope pairs of operations the last EndScope will be removed from the stack if no changes are tracked in between the pair.</remarks>
        public void EndScope()
        {
            // An empty scope (Begin immediately followed by End) is collapsed by popping the Begin
            // marker, leaving no trace on the stack.
            if (!this.UndoStack.IsEmpty() && this.UndoStack.Peek() is BeginScopeOperation)
            {
                this.UndoStack.Pop();
                this.UpdateAllCanStates();
            }
            else
            {
                // Nesting is checked by counting markers on the whole undo stack. For example, 2
                // Begins and 2 Ends means nothing is open, so a third End throws.
                var scopes = this.UndoStack.OfType<ScopeOperation>().ToArray();
                var beginCount = scopes.OfType<BeginScopeOperation>().Count();
                var endCount = scopes.OfType<EndScopeOperation>().Count();
                if (beginCount <= endCount)
                {
                    throw new InvalidOperationException("no corresponding BeginScope available.");
                }

                this.UndoStack.Push(new EndScopeOperation());
                this.UpdateAllCanStates();
            }
        }

        /// <summary>
        /// Updates all can states and fire events for the listeners to react.
        /// </summary>
        public void UpdateAllCanStates()
        {
            this.UpdateCanUndo();
            this.UpdateCanRedo();
            this.UpdateCanEndScope();
        }

        /// <summary>
        /// Handles the PropertyChanged event of the trackedObject.
        /// </summary>
        /// <param name="sender">The trackedObject.</param>
        /// <param name="e">The instance containing the event data.</param>
        private void TrackedObjectChanged(object sender, PropertyChangedEventArgs e)
        {
            EntityObject eo = sender as EntityObject;
            EntityObjectPropertyChangedEventArgs pcea = e as EntityObjectPropertyChangedEventArgs;
            // Changes made while undo or redo runs, non-EntityObject args, and non-prefixed names
            // are ignored; only prefixed names become undo steps.
            if (pcea != null && !this.undoRedoInProgress && !pcea.IsNonPrefixedName)
            {
                if (IgnoreSkippedChange(eo, pcea))
                {
                    return;
                }

                // Any tracked change, even a filtered one, clears redo below, since redo history
                // is no longer valid after a new edit.
                if (FilterSpecialOperation(eo, pcea) == false)
                {
                    SetMemberOperation setMemberOperation = new SetMemberOperation(pcea.PropertyName, eo, pcea.PreviousValue, pcea.CurrentValue);
                    bool needPushMemberOperation = true;
                    if (this.UndoStack.Count > 0)
                    {
                        // A new step is pushed only when the top operation cannot absorb this
                        // change, so consecutive edits can merge into one undo step.
                        needPushMemberOperation = !this.UndoStack.Peek().TryMerge(setMemberOperation, this);
                    }
                    if (needPushMemberOperation)
                    {
                        this.UndoStack.Push(setMemberOperation);
                        this.UpdateCanUndo();
                    }
                }
                this.RedoStack.Clear();
                this.UpdateCanRedo();
            }
        }

        private bool IgnoreSkippedChange(EntityObject eo, EntityObjectPropertyChangedEventArgs pcea)
        {
            if (this.changesToSkip.Count > 0)
            {
                var skipChange = this.changesToSkip.Dequeue();
                if (object.ReferenceEquals(skipChange.Item1, eo) &&
                    skipChange.Item2 == pcea.PropertyName)
                {
                    return true;
                }
            }

            return false;
        }

        private bool FilterSpecialOperation(EntityObject eo, EntityObjectPropertyChangedEventArgs pcea)
        {
            // A delete becomes its own DeleteOperation; the IsChanged and IsNew flags are derived
            // state and are not recorded as member changes.
            if (pcea.PropertyName == "IsDeleted")
            {
                this.UndoStack.Push(new DeleteOperation(eo));
                this.UpdateCanUndo();
                return true;
            }
            else if (pcea.PropertyName == "IsChanged")
            {
                return true;
            }
            else if (pcea.PropertyName == "IsNew")
            {
                return true;
            }
            return false;
        }

        private void OnCanUndoChanged()
        {
            if (this.CanUndoChanged != null)
            {
                this.CanUndoChanged(this, new EventArgs());
            }
        }

        private void OnCanRedoChanged()
        {
            if (this.CanRedoChanged != null)
            {
                this.CanRedoChanged(this, new EventArgs());
            }
        }

        private void OnCanEndScopeChanged()
        {
            if (this.CanEndScopeChanged != null)
            {
                this.CanEndScopeChanged(this, new EventArgs());
            }
        }

        private void UpdateCanUndo()
        {
            this.CanUndo = this.UndoStack.Count > 0;
        }

        private void UpdateCanRedo()
        {
            this.CanRedo = this.RedoStack.Count > 0;
        }

        private void UpdateCanEndScope()
        {
            // Ending a scope is allowed only while more Begin markers than End markers are on the
            // undo stack, matching the check in EndScope.
            this.CanEndScope = this.UndoStack.OfType<BeginScopeOperation>().Count() > this.UndoStack.OfType<EndScopeOperation>().Count();
        }
    }
}
