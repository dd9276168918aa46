using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.UI.Common.Events;
using System.Windows.Threading;

namespace DaldaVia.UI.Modules.Timesheet.Events.Presentation
{
    /// <summary>
    /// Typed publish/subscribe event. Every Subscribe overload funnels into the four-argument one,
    /// which chooses the delivery thread and wraps the delegates.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        IDispatcherFacade dispatcher;
        /// <summary>
        /// Created on the first UI-thread subscription and then reused by every later one on this
        /// event instance.
        /// </summary>
        IDispatcherFacade UIDispatcher
        {
            get
            {
                if (dispatcher == null)
                    dispatcher = new DefaultDispatcher();

                return dispatcher;
            }
        }

        /// <summary>
        /// Subscribe a delegate based subscriber with PublisherThread as <see cref="ThreadOption"/> and keeping a strong reference.
        /// </summary>
        /// <param name="action">Action to be executed when the event is published.</param>
        /// <returns>Returns <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber keeping a strong reference.
        /// </summary>
        /// <param name="action">Action to be executed when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback.</param>
        /// <returns>Returns <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return this.Subscribe(action, threadOption, false);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber specifying a reference strategy.
        /// </summary>
        /// <param name="action">Action to be executed when the event is published.</param>
        /// <param name="keepSubscriberReferenceAlive">When using a delegate, indicates if the event should keep a reference to the subscriber.</param>
        /// <returns>Returns <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber specifying a thread option and a reference strategy.
        /// </summary>
        /// <param name="action">Action to be executed when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback.</param>
        /// <param name="keepSubscriberReferenceAlive">When using a delegate, indicates if the event should keep a reference to the subscriber.</param>
        /// <returns>Returns <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return this.Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Subscribe a delegate based subscriber specifying a reference strategy and a filter.
        /// </summary>
        /// <param name="action">Action to be executed when the event is published.</param>
        /// <param name="threadOption">Specifies on which thread to receive the delegate callback.</param>
        /// <param name="keepSubscriberReferenceAlive">When using a delegate, indicates if the event should keep a reference to the subscriber.</param>
        /// <param name="filter">Delegate to filter published events.</param>
        /// <returns>Returns <see cref="SubscriptionToken"/> that uniquely identifies the added subscription.</returns>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            // The action and a caller-supplied filter share the caller's reference strategy; only
            // the default filter ignores it.
            IDelegateReference actionReference = new DelegateReference(action, keepSubscriberReferenceAlive);
            IDelegateReference filterReference;

            if (filter != null)
                filterReference = new DelegateReference(filter, keepSubscriberReferenceAlive);
            else
                filterReference = new DelegateReference(new Predicate<TPayload>(delegate { return true; }), true);

            EventSubscription<TPayload> subscription;
            // Any ThreadOption value not listed here falls back to delivery on the publisher's
            // thread.
            switch (threadOption)
            {
                case ThreadOption.PublisherThread:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.BackgroundThread:
                    subscription = new BackgroundEventSubscription<TPayload>(actionReference, filterReference);
                    break;
                case ThreadOption.UIThread:
                    subscription = new DispatcherEventSubscription<TPayload>(actionReference, filterReference, UIDispatcher);
                    break;
                default:
                    subscription = new EventSubscription<TPayload>(actionReference, filterReference);
                    break;
            }

            return InternalSubscribe(subscription);
        }

        /// <summary>
        /// Publishes the <see cref="CompositePresentationEvent{TPayload}"/>.
        /// </summary>
        /// <param name="payload">Message to pass to the subscribers.</param>
        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        /// <summary>
        /// Removes the subscribers matching <see cref="IDelegateReference.Target"/> equal
        /// to the <paramref name="subscriber"/> from the subscribers' list.
        /// </summary>
        /// <param name="subscriber">The subscriber delegate to be removed from the list.</param>
        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            // Subscriptions is also the lock object, so removal cannot interleave with Contains or
            // another Unsubscribe.
            lock (Subscriptions)
            {
                // Cast throws if a stored subscription is not an EventSubscription<TPayload>.
                // Every subscription whose Action equals the given delegate is removed, not just
                // the first.
                var subscriptionsToRemove = from evt in Subscriptions.Cast<EventSubscription<TPayload>>()
                                            where (evt.Action == subscriber)
                                            select evt;

                // ToList collects the matches first, because removing from Subscriptions while the
                // query still enumerates it would throw.
                foreach (var subscriptionToRemove in subscriptionsToRemove.ToList())

                    Subscriptions.Remove(subscriptionToRemove);
            }
        }

        /// <summary>
        /// Checks whether the <see cref="Action"/> has subscribers.
        /// </summary>
        /// <param name="subscriber">The <see cref="IEventSubscription">subscriber</see> to be checked.</param>
        /// <returns>True if the <see cref="Action"/> has subscribers, otherwise false.</returns>
        public virtual bool Contains(Action<TPayload> subscriber)
        {
            IEventSubscription foundDelegate;
            lock (Subscriptions)
            {
                // Uses the same delegate-equality match as Unsubscribe; only whether a match
                // exists matters.
                foundDelegate = (from evt in Subscriptions.Cast<EventSubscription<TPayload>>()
                                 where (evt.Action == subscriber)
                                 select evt).FirstOrDefault();
            }
            return (foundDelegate != null);
        }
    }
}
