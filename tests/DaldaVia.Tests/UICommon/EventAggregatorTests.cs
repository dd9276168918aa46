/*
 * Checks that the event aggregator returns one instance for each event type, and that subscribers
 * get only the payloads their filter accepts until they unsubscribe. A second test checks that a
 * subscriber that nothing else keeps alive is dropped once the garbage collector has taken it.
 */
using System;
using System.Collections.Generic;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using Xunit;

namespace DaldaVia.Tests.UICommon
{
    public class EventAggregatorTests
    {
        /// <summary>
        /// An empty subclass gives an event type of its own.
        /// </summary>
        private class NumberEvent : CompositePresentationEvent<int>
        {
        }

        [Fact]
        public void SubscribersGetThePayloadsTheirFilterAcceptsUntilTheyUnsubscribe()
        {
            var received = new List<int>();
            Action<int> subscriber = received.Add;
            var numberEvent = EventAggregator.Instance.GetEvent<NumberEvent>();
            Assert.Same(numberEvent, EventAggregator.Instance.GetEvent<NumberEvent>());

            // The filter n > 1 rejects 1 and accepts 2.
            numberEvent.Subscribe(subscriber, ThreadOption.PublisherThread, true, n => n > 1);
            numberEvent.Publish(1);
            numberEvent.Publish(2);
            Assert.True(numberEvent.Contains(subscriber));

            numberEvent.Unsubscribe(subscriber);
            numberEvent.Publish(3);
            // The list is [2]: 1 failed the filter, and 3 came after the unsubscribe.
            Assert.Equal(new[] { 2 }, received);
            Assert.False(numberEvent.Contains(subscriber));
        }

        [Fact]
        public void AWeaklyHeldSubscriberThatWasCollectedIsDropped()
        {
            // Uses a fresh event, not the aggregator's shared one, so no other subscription is
            // involved.
            var numberEvent = new NumberEvent();
            var token = SubscribeCollectable(numberEvent);
            GC.Collect();
            GC.WaitForPendingFinalizers();

            numberEvent.Publish(1);
            Assert.False(numberEvent.Contains(token));
        }

        /// <summary>
        /// Subscribes from a separate method, so no local in the test keeps the list alive and the
        /// collection can take it.
        /// </summary>
        private static SubscriptionToken SubscribeCollectable(NumberEvent numberEvent)
        {
            var target = new List<int>();
            return numberEvent.Subscribe(target.Add);
        }
    }
}
