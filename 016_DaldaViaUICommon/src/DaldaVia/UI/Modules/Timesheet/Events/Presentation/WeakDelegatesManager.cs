using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.UI.Common.Events;

namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
    /// <summary>
    /// This class allows delegates to be registered.  The registered delegates are
    /// stored as as <see cref="WeakReference"/> objects allowing the garbage collector
    /// to collect the <see cref="Delegate"/> target object.  When the target is collected
    /// the weak reference is removed when <see cref="Raise"/> is called.
    /// </summary>
    internal class WeakDelegatesManager
    {
        private readonly List<DelegateReference> listeners = new List<DelegateReference>();

        /// <summary>
        /// Add a delegate to the managed list.
        /// </summary>
        /// <param name="listener">The delegate to add.</param>
        /// <remarks>
        /// This class maintains a <see cref="WeakReference"/> to the target of the delegate
        /// so that the delegate does not inhibit garbage collection of the object.
        /// </remarks>
        public void AddListener(Delegate listener)
        {
            listeners.Add(new DelegateReference(listener, false));
        }

        /// <summary>
        /// Remove a delegate from the managed list.
        /// </summary>
        /// <param name="listener">The delegate to remove.</param>
        public void RemoveListener(Delegate listener)
        {
            // Also drops references whose target is already gone, so removing a listener doubles
            // as cleanup.
            listeners.RemoveAll(reference =>
                    {
                        Delegate target = reference.Target;
                        return listener.Equals(target) || target == null;
                    });
        }

        /// <summary>
        /// Raise the event invoking all delegates registered with this class that
        /// have not been garbage collected.
        /// </summary>
        /// <param name="args">Arguments that will be passed to the delegate during invocation.</param>
        public void Raise(params object[] args)
        {
            // Get live recipients only
            listeners.RemoveAll(listener => listener.Target == null);

            // ToList snapshots the list, so a handler may add or remove listeners while Raise
            // runs. Target is read once per listener, so the value that was checked is the one
            // invoked.
            var handlers = from listener in listeners.ToList()
                           let handler = listener.Target
                           where (handler != null)
                           select handler;

            foreach (Delegate handler in handlers)
            {
                // DynamicInvoke wraps a handler exception in TargetInvocationException, and the
                // remaining handlers are then skipped.
                handler.DynamicInvoke(args);
            }
        }
    }
}
