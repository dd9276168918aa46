/*
 * Wraps a payload-typed action and filter and turns them into an untyped strategy that the event
 * can call with an object array. The constructor checks both references once. GetExecutionStrategy
 * resolves them again on each call. The closure it returns keeps the resolved delegates.
 */
using System;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// A subscription that runs its action on the publishing thread when its filter accepts the
    /// payload. Action and filter are held through delegate references, so a weakly held subscriber
    /// that has been collected yields no execution strategy and is dropped by the event.
    /// </summary>
    public class EventSubscription<TPayload> : IEventSubscription
    {
        private readonly IDelegateReference actionReference;
        private readonly IDelegateReference filterReference;

        public EventSubscription(IDelegateReference actionReference, IDelegateReference filterReference)
        {
            // A reference whose target is already gone also fails here, since a null Target is not
            // an Action<TPayload>.
            if (actionReference == null || !(actionReference.Target is Action<TPayload>))
            {
                throw new ArgumentException("The action reference must target an Action<" + typeof(TPayload).Name + ">.", "actionReference");
            }

            if (filterReference == null || !(filterReference.Target is Predicate<TPayload>))
            {
                throw new ArgumentException("The filter reference must target a Predicate<" + typeof(TPayload).Name + ">.", "filterReference");
            }

            this.actionReference = actionReference;
            this.filterReference = filterReference;
        }

        public Action<TPayload> Action
        {
            get { return (Action<TPayload>)this.actionReference.Target; }
        }

        public Predicate<TPayload> Filter
        {
            get { return (Predicate<TPayload>)this.filterReference.Target; }
        }

        public SubscriptionToken SubscriptionToken { get; set; }

        public virtual Action<object[]> GetExecutionStrategy()
        {
            // Each delegate is read once into a local. Later reads of Target may return null, and
            // the closure must keep working with the pair it was built from.
            Action<TPayload> action = this.Action;
            Predicate<TPayload> filter = this.Filter;
            if (action == null || filter == null)
            {
                return null;
            }

            return arguments =>
            {
                // A missing, empty or null first argument yields default(TPayload), such as null
                // for a class or 0 for int, and the filter still decides on it.
                TPayload argument = default(TPayload);
                if (arguments != null && arguments.Length > 0 && arguments[0] != null)
                {
                    // A non-null argument of another type throws InvalidCastException here, inside
                    // the publisher's call.
                    argument = (TPayload)arguments[0];
                }

                if (filter(argument))
                {
                    this.InvokeAction(action, argument);
                }
            };
        }

        /// <summary>
        /// Virtual step between filter and action; the base runs the action synchronously on the
        /// thread that runs the strategy.
        /// </summary>
        public virtual void InvokeAction(Action<TPayload> action, TPayload argument)
        {
            action(argument);
        }
    }
}
