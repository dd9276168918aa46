/*
 * Keeps an in-memory set of entity objects keyed by ObjectUuid and turns their property-change
 * events into undoable operations. New objects added outside undo or redo push a create operation,
 * and deletions push a delete operation. Other property changes push set-member operations, or
 * merge into the top operation when it accepts them. Undo and Redo move one operation between the
 * two stacks and let it replay itself while a flag stops the resulting events from being recorded.
 * BeginScope and EndScope push markers that bracket groups of operations, and every stack change
 * refreshes the Can flags, which raise events when they flip.
 */
namespace DaldaVia.Data
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Linq;

   using DaldaVia.Data.Properties;
   using DaldaVia.Data.UndoRedo;

   /// <summary>
   /// Change tracker which tracks a collection of <see cref="EntityObject">EntityObjects</see>, noticing any changes thereof and enabling queries and operations like <see cref="HasChanges()"/>, <see cref="Undo"/> and <see cref="Redo"/>.
   /// </summary>
   public class ChangeTracker
   {
      /// <summary>
      /// Keyed by ObjectUuid, so two instances with the same UUID can never both be tracked.
      /// </summary>
      private Dictionary<Guid, EntityObject> trackedObjects;

      /// <summary>
      /// True while Undo or Redo runs. Add and TrackedObjectChanged check it, so changes made by a
      /// replaying operation are not recorded as new operations.
      /// </summary>
      private bool undoRedoInProgress;
      /// <summary>
      /// Cached flag values. The property setters compare against them, so the change events fire
      /// only when a value really flips.
      /// </summary>
      private bool canUndo;
      private bool canRedo;
      private bool canEndScope;

      /// <summary>
      /// Pairs of an object and a property name whose change event is swallowed.
      /// IgnoreSkippedChange takes them in queue order, one per qualifying event.
      /// </summary>
      private Queue<Tuple<EntityObject, string>> changesToSkip = new Queue<Tuple<EntityObject, string>>();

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
      /// Raised when the result of calling <see cref="CanUndo"/> has changed.
      /// </summary>
      public event EventHandler CanUndoChanged;

      /// <summary>
      /// Raised when the result of calling <see cref="CanRedo"/> has changed.
      /// </summary>
      public event EventHandler CanRedoChanged;

      /// <summary>
      /// Raised when the result of calling <see cref="CanEndScope"/> has changed.
      /// </summary>
      public event EventHandler CanEndScopeChanged;

      /// <summary>
      /// Gets the sequence of currently tracked <see cref="EntityObject">EntityObjects</see>.
      /// </summary>
      public IEnumerable<EntityObject> TrackedObjects
      {
         get
         {
            return this.trackedObjects.Values;
         }
      }

      /// <summary>
      /// Gets the stack containing performed operations.
      /// </summary>
      public Stack<Operation> UndoStack { get; private set; }

      /// <summary>
      /// Gets the stack containing redoable operations.
      /// </summary>
      public Stack<Operation> RedoStack { get; private set; }

      /// <summary>
      /// Gets a value indicating whether the change tracker is in a state that warrants performing an <see cref="Undo"/> operation.
      /// </summary>
      public bool CanUndo
      {
         get
         {
            return this.canUndo;
         }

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
      /// Gets a value indicating whether the change tracker is in a state that warrants performing an <see cref="Redo"/> operation.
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
      /// Gets a value indicating whether the change tracker is in a state that warrants performing an <see cref="EndScope"/> operation.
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
      /// Clears the <see cref="UndoStack"/> and <see cref="RedoStack"/>.
      /// </summary>
      public void ClearUndoRedoStacks()
      {
         this.UndoStack.Clear();
         this.RedoStack.Clear();
         this.UpdateAllCanStates();
      }

      /// <summary>
      /// Add an <see cref="EntityObject"/> to the tracked objects.
      /// </summary>
      /// <param name="entityObject">The object to be added to the tracked objects.</param>
      public void Add(EntityObject entityObject)
      {
         EntityObject existing = null;
         // An object whose UUID is already tracked throws before anything is subscribed or
         // recorded.
         if (this.trackedObjects.TryGetValue(entityObject.ObjectUuid, out existing))
         {
            throw new ArgumentException(Resource.ChangeTracker_SameInstanceTracked);
         }

         this.trackedObjects.Add(entityObject.ObjectUuid, entityObject);
         entityObject.PropertyChanged += this.TrackedObjectChanged;
         // Only new objects produce a create operation. Existing objects are tracked without an
         // undo entry, and a new object discards any redo history.
         if (!this.undoRedoInProgress && entityObject.IsNew)
         {
            this.UndoStack.Push(new CreateOperation(entityObject));
            this.RedoStack.Clear();
            this.UpdateAllCanStates();
         }
      }

      /// <summary>
      /// Add a sequence of <see cref="EntityObject">EntityObjects</see> to the tracked objects.
      /// </summary>
      /// <param name="entityObjects">The objects to be added to the tracked objects.</param>
      public void Add(IEnumerable<EntityObject> entityObjects)
      {
         // Every object is checked against the tracked ones before any is added, so a clash with
         // the tracker leaves the tracker unchanged. The sequence is enumerated several times and
         // must yield the same items each time.
         if (entityObjects.Any(e => this.trackedObjects.ContainsKey(e.ObjectUuid)))
         {
            throw new ArgumentException(Resource.ChangeTracker_SameKey);
         }

         // A scope groups the create operations. Example: two new objects give Begin, Create,
         // Create, End on the undo stack. During undo or redo no create is pushed, so EndScope
         // finds Begin on top and just removes it.
         bool nestObjects = entityObjects.Any(eo => eo.IsNew);
         if (nestObjects)
         {
            this.BeginScope();
         }

         foreach (var entityObject in entityObjects)
         {
            this.Add(entityObject);
         }

         if (nestObjects)
         {
            this.EndScope();
         }
      }

      /// <summary>
      /// Removes an <see cref="EntityObject"/> from the tracked objects.
      /// </summary>
      /// <param name="entityObject">The object to be removed from the tracked objects.</param>
      public void Remove(EntityObject entityObject)
      {
         // Removing only unsubscribes and forgets the object. No undo operation is pushed, and
         // operations that already refer to the object stay on the stacks.
         entityObject.PropertyChanged -= this.TrackedObjectChanged;
         this.trackedObjects.Remove(entityObject.ObjectUuid);
      }

      /// <summary>
      /// Removes a sequence of <see cref="EntityObject">EntityObjects</see> from the tracked objects.
      /// </summary>
      /// <param name="entityObjects">The objects to be removed from the tracked objects.</param>
      public void Remove(IEnumerable<EntityObject> entityObjects)
      {
         foreach (var entityObject in entityObjects)
         {
            entityObject.PropertyChanged -= this.TrackedObjectChanged;
            this.trackedObjects.Remove(entityObject.ObjectUuid);
         }
      }

      /// <summary>
      /// Clears the <see cref="ChangeTracker"/>.
      /// </summary>
      public void Clear()
      {
         // Handlers are detached first so cleared objects stop feeding changes into this tracker.
         // Pending skip entries are discarded along with both stacks.
         foreach (var entityObject in this.trackedObjects.Values)
         {
            entityObject.PropertyChanged -= this.TrackedObjectChanged;
         }

         this.trackedObjects.Clear();
         this.UndoStack.Clear();
         this.RedoStack.Clear();
         this.changesToSkip.Clear();
         this.UpdateAllCanStates();
      }

      /// <summary>
      /// Checks whether one of tracked objects has been inserted, updated or deleted, in which case <c>true</c> is returned.
      /// </summary>
      /// <returns><c>true</c> if one or more tracked objects has been inserted, updated or deleted.</returns>
      public bool HasChanges()
      {
         if (this.trackedObjects != null)
         {
            if (this.trackedObjects.Any(t => t.Value.IsNew || t.Value.IsChanged || t.Value.IsDeleted))
            {
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Performs an undo operation.
      /// <para>
      /// Does nothing if <see cref="CanUndo"/> is <c>false</c>.
      /// </para>
      /// </summary>
      public void Undo()
      {
         if (this.CanUndo)
         {
            // Stays set for the whole replay. Property changes and Adds caused by op.Undo are then
            // not pushed and do not clear the redo stack.
            this.undoRedoInProgress = true;

            // The operation moves to the redo stack before it undoes itself, so the stacks already
            // show the new position while it runs.
            var op = this.UndoStack.Pop();
            this.RedoStack.Push(op);
            op.Undo(this);

            this.UpdateAllCanStates();

            this.undoRedoInProgress = false;
         }
      }

      /// <summary>
      /// Performs a redo operation.
      /// <para>
      /// Does nothing if <see cref="CanRedo"/> is <c>false</c>.
      /// </para>
      /// </summary>
      public void Redo()
      {
         if (this.CanRedo)
         {
            this.undoRedoInProgress = true;

            var op = this.RedoStack.Pop();
            this.UndoStack.Push(op);
            op.Redo(this);

            this.UpdateAllCanStates();

            this.undoRedoInProgress = false;
         }
      }

      /// <summary>
      /// Begins a scope for handling of change operations.
      /// Nesting of BeginScope-EndScope blocks is allowed.
      /// </summary>
      public void BeginScope()
      {
         // Starting a scope discards redo history, as any recorded change does.
         this.UndoStack.Push(new BeginScopeOperation());
         this.RedoStack.Clear();
         this.UpdateAllCanStates();
      }

      /// <summary>
      /// Ends a scope for handling of change operations.
      /// <para>
      /// Throws an <see cref="InvalidOperationException"/> if there is not a corresponding <see cref="BeginScope"/> available.
      /// </para>
      /// </summary>
      public void EndScope()
      {
         // If nothing was pushed since the matching BeginScope, the marker is removed instead of
         // closing an empty scope.
         if (this.UndoStack.Count > 0 && this.UndoStack.Peek() is BeginScopeOperation)
         {
            this.UndoStack.Pop();
            this.UpdateAllCanStates();
            return;
         }

         // Otherwise an end marker is allowed only while begin markers outnumber end markers
         // across the whole stack. Example: Begin, Set gives 1 begin and 0 ends, so End is pushed.
         // Begin, Set, End gives 1 and 1, so the call throws.
         var scopeOperations = this.UndoStack.OfType<ScopeOperation>().ToArray();
         int beginCount = scopeOperations.OfType<BeginScopeOperation>().Count();
         int endCount = scopeOperations.OfType<EndScopeOperation>().Count();

         if (beginCount <= endCount)
         {
            throw new InvalidOperationException("no corresponding BeginScope available.");
         }

         this.UndoStack.Push(new EndScopeOperation());
         this.UpdateAllCanStates();
      }

      /// <summary>
      /// Updates <see cref="CanUndo"/>, <see cref="CanRedo"/> and <see cref="CanEndScope"/> in case they have changed.
      /// </summary>
      public void UpdateAllCanStates()
      {
         this.UpdateCanUndo();
         this.UpdateCanRedo();
         this.UpdateCanEndScope();
      }

      private void TrackedObjectChanged(object sender, PropertyChangedEventArgs e)
      {
         EntityObject eo = sender as EntityObject;
         EntityObjectPropertyChangedEventArgs pcea = e as EntityObjectPropertyChangedEventArgs;
         // Only entity-specific event args are recorded, and only outside undo or redo for names
         // not flagged as non-prefixed. Any other event is ignored.
         if (pcea != null && !this.undoRedoInProgress && !pcea.IsNonPrefixedName)
         {
            // A skipped change returns before the redo stack is cleared, so it leaves redo history
            // intact.
            if (this.IgnoreSkippedChange(eo, pcea))
            {
               return;
            }

            if (!this.FilterSpecialOperation(eo, pcea))
            {
               var newOp = new SetMemberOperation(pcea.PropertyName, eo, pcea.PreviousValue, pcea.CurrentValue);
               bool addOp = true;
               if (this.UndoStack.Count > 0)
               {
                  // When the top operation absorbs the change, nothing new is pushed and CanUndo
                  // stays as it was.
                  addOp = !this.UndoStack.Peek().TryMerge(newOp, this);
               }

               if (addOp)
               {
                  this.UndoStack.Push(newOp);
                  this.UpdateCanUndo();
               }
            }

            // Every handled change ends redo history, whether it was pushed, merged or special,
            // including IsChanged and IsNew.
            this.RedoStack.Clear();
            this.UpdateCanRedo();
         }
      }

      private bool IgnoreSkippedChange(EntityObject eo, EntityObjectPropertyChangedEventArgs pcea)
      {
         if (this.changesToSkip.Count > 0)
         {
            // The head entry is dequeued on every qualifying event, even when it does not match.
            // The event is suppressed only when both the object reference and the property name
            // match.
            var skipInfo = this.changesToSkip.Dequeue();
            if (skipInfo.Item1 == eo && skipInfo.Item2 == pcea.PropertyName)
            {
               return true;
            }
         }

         return false;
      }

      private bool FilterSpecialOperation(EntityObject eo, EntityObjectPropertyChangedEventArgs pcea)
      {
         // A change to IsDeleted becomes a delete operation and is never merged. Changes to
         // IsChanged and IsNew are not recorded at all.
         if (pcea.PropertyName == "IsDeleted")
         {
            this.UndoStack.Push(new DeleteOperation(eo));
            this.UpdateCanUndo();
            return true;
         }

         if (pcea.PropertyName == "IsChanged")
         {
            return true;
         }

         if (pcea.PropertyName == "IsNew")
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
             CanRedoChanged(this, new EventArgs());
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
         // Markers are counted across the whole stack, so every update walks all of it. A scope is
         // open while begin markers outnumber end markers.
         int beginCount = this.UndoStack.OfType<BeginScopeOperation>().Count();
         int endCount = this.UndoStack.OfType<EndScopeOperation>().Count();
         this.CanEndScope = beginCount > endCount;
      }
   }
}
