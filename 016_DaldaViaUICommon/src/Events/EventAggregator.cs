/*
 * Process-wide registry that hands out one shared instance per event type, creating it the first
 * time any caller asks for that type. Publishers and subscribers that request the same type
 * therefore meet on the same object.
 */
using System;
using System.Collections.Generic;

namespace DaldaVia.UI.Common.Events
{
    public class EventAggregator : IEventAggregator
    {
        #region Singleton

        private static readonly object Padlock = new object();
        private static EventAggregator instance = null;
        private EventAggregator()
        {
        }

        public static EventAggregator Instance
        {
            get
            {
                // The lock serializes the first creation, so concurrent first calls still produce
                // a single aggregator.
                lock (Padlock)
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

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            EventBase existingEvent = null;
            lock (events)
            {
                // Lookup is keyed by the exact type, so a subclass of an event gets its own separate
                // instance.
                if (!events.TryGetValue(typeof(TEventType), out existingEvent))
                {
                    var newEvent = new TEventType();
                    events[typeof(TEventType)] = newEvent;
                    return newEvent;
                }
            }

            return (TEventType)existingEvent;
        }
    }
}
