/*
 * Keeps a delegate either strongly or as a weak target plus method, rebuilding it on demand, and
 * provides one lazily created aggregator. The aggregator hands out a single shared event object
 * per event type. Every caller asking for the same event type gets the same instance, which links
 * publishers to subscribers.
 */
using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace DaldaVia.UI.Common.Events
{
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate @delegate;
        /// <summary>
        /// Set only in weak mode; with method and delegateType it is enough to rebuild the delegate
        /// while its target is still alive.
        /// </summary>
        private readonly WeakReference weakReference;

        private readonly System.Reflection.MethodInfo method;
        private readonly Type delegateType;

        /// <summary>
        /// With keepReferenceAlive true, the delegate is held and so is its target; otherwise only
        /// a weak reference to the target is held, and the target can be garbage collected.
        /// </summary>
        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }
            if (keepReferenceAlive)
            {
                this.@delegate = @delegate;
            }
            else
            {
                weakReference = new WeakReference(@delegate.Target);
                method = @delegate.Method;
                delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (@delegate != null)
                {
                    return @delegate;
                }
                return TryGetDelegate();
            }
        }

        /// <summary>
        /// A static method needs no target, so it can always be rebuilt. An instance method returns
        /// null once its target has been collected, so callers must handle a null Target.
        /// </summary>
        private Delegate TryGetDelegate()
        {
            if (method.IsStatic)
            {
                return Delegate.CreateDelegate(delegateType, null, method);
            }

            object target = weakReference.Target;
            if (target != null)
            {
                return Delegate.CreateDelegate(delegateType, target, method);
            }

            return null;
        }
    }

    public class EventAggregator : IEventAggregator
    {
        #region Singleton

        private EventAggregator() { }

        private static readonly object padlock = new object();
        private static EventAggregator instance = null;

        /// <summary>
        /// Checking inside the lock stops two first calls at the same time from each creating an
        /// instance.
        /// </summary>
        public static EventAggregator Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new EventAggregator();
                    }
                    return instance;
                }
            }
        }
        #endregion

        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// The first request for a type creates it with its parameterless constructor and stores
        /// it; later requests return that same object.
        /// </summary>
        public TEventType GetEvent<TEventType>()
            where TEventType : EventBase, new()
        {
            EventBase existingEvent = null;
            if (!events.TryGetValue(typeof(TEventType), out existingEvent))
            {
                TEventType newEvent = new TEventType();
                events[typeof(TEventType)] = newEvent;
                return newEvent;
            }
            else
            {
                return (TEventType)existingEvent;
            }
        }
    }
}
