using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Base of the presentation events: keeps the subscriptions, hands out their tokens and runs the
    /// live ones on publish. Subscriptions whose target has been collected are dropped on publish.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<IEventSubscription> subscriptions = new List<IEventSubscription>();

        /// <summary>
        /// Also the lock object of every change to the list.
        /// </summary>
        protected ICollection<IEventSubscription> Subscriptions
        {
            get { return this.subscriptions; }
        }

        protected virtual SubscriptionToken InternalSubscribe(IEventSubscription eventSubscription)
        {
            eventSubscription.SubscriptionToken = new SubscriptionToken();
            lock (this.Subscriptions)
            {
                this.Subscriptions.Add(eventSubscription);
            }

            return eventSubscription.SubscriptionToken;
        }

        protected virtual void InternalPublish(params object[] arguments)
        {
            foreach (var executionStrategy in this.PruneAndReturnStrategies())
            {
                executionStrategy(arguments);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (this.Subscriptions)
            {
                var subscription = this.Subscriptions.FirstOrDefault(s => s.SubscriptionToken == token);
                if (subscription != null)
                {
                    this.Subscriptions.Remove(subscription);
                }
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (this.Subscriptions)
            {
                return this.Subscriptions.Any(s => s.SubscriptionToken == token);
            }
        }

        /// <summary>
        /// The strategies are collected under the lock and run outside it, so a handler may
        /// subscribe or unsubscribe while the event is published.
        /// </summary>
        private List<Action<object[]>> PruneAndReturnStrategies()
        {
            var strategies = new List<Action<object[]>>();
            lock (this.Subscriptions)
            {
                foreach (var subscription in this.subscriptions.ToList())
                {
                    var strategy = subscription.GetExecutionStrategy();
                    if (strategy == null)
                    {
                        this.subscriptions.Remove(subscription);
                    }
                    else
                    {
                        strategies.Add(strategy);
                    }
                }
            }

            return strategies;
        }
    }
}
