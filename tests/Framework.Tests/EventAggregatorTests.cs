using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Framework.Tests
{
    /// <summary>
    /// Events are looked up by type, and the aggregator keeps one instance per event type.
    /// </summary>
    public class TextEvent : OwsCompositePresentationEvent<string>
    {
    }

    public class CountEvent : OwsCompositePresentationEvent<int>
    {
    }

    public class TrackedPayload
    {
    }

    public class TrackedEvent : OwsCompositePresentationEvent<TrackedPayload>
    {
    }

    public class EventAggregatorTests
    {
        private readonly List<string> _received = new List<string>();

        private void OnText(string text) => _received.Add(text);

        [Fact]
        public void GetEvent_ReturnsOneInstancePerEventType()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();

            Assert.Same(aggregator.GetEvent<TextEvent>(), aggregator.GetEvent<TextEvent>());
        }

        [Fact]
        public void Publish_ReachesSubscribers_UntilUnsubscribedByActionOrToken()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var other = new List<string>();
            // The last argument keeps the subscriber referenced. Subscriber_NotKeptAlive shows
            // what happens without it.
            aggregator.GetEvent<TextEvent>().Subscribe(OnText, OwsThreadOption.PublisherThread, true);
            var token = aggregator.GetEvent<TextEvent>().Subscribe(t => other.Add(t), true);

            aggregator.GetEvent<TextEvent>().Publish("one");
            // Removal by method group works for OnText. The lambda subscription can only be
            // removed by its token.
            aggregator.GetEvent<TextEvent>().Unsubscribe(OnText);
            aggregator.GetEvent<TextEvent>().Publish("two");
            aggregator.GetEvent<TextEvent>().Unsubscribe(token);
            aggregator.GetEvent<TextEvent>().Publish("three");

            Assert.Equal(new[] { "one" }, _received);
            Assert.Equal(new[] { "one", "two" }, other);
            Assert.False(aggregator.GetEvent<TextEvent>().Contains(token));
        }

        [Fact]
        public void Subscriber_NotKeptAlive_IsDroppedOnceCollected()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var received = new List<int>();
            // Subscribing in a separate method leaves no reference to the subscriber in this
            // frame, so the collector can reclaim it.
            SubscribeShortLivedSubscriber(aggregator, received);

            // Collect, run finalizers, then collect again so anything freed by finalizers is gone
            // before publishing.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            aggregator.GetEvent<CountEvent>().Publish(1);

            Assert.Empty(received);
        }

        private static void SubscribeShortLivedSubscriber(IOwsEventAggregator aggregator, List<int> received)
        {
            var subscriber = new Subscriber(received);
            // No keep-alive flag, so the subscription does not hold the subscriber alive.
            aggregator.GetEvent<CountEvent>().Subscribe(subscriber.OnCount);
        }

        private sealed class Subscriber
        {
            private readonly List<int> _received;

            public Subscriber(List<int> received)
            {
                _received = received;
            }

            public void OnCount(int value) => _received.Add(value);
        }

        [Fact]
        public void PatientSubscription_GetsOnlyItsPatientsAndGeneralPublishes()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var patient = Guid.NewGuid();
            var received = new List<string>();
            // The trailing Guid limits this subscription to one patient.
            aggregator.GetEvent<TextEvent>().Subscribe(t => received.Add(t), OwsThreadOption.PublisherThread, true, patient);

            aggregator.GetEvent<TextEvent>().Publish("other", Guid.NewGuid());
            aggregator.GetEvent<TextEvent>().Publish("mine", patient);
            // A publish without a patient reaches patient-scoped subscribers too.
            aggregator.GetEvent<TextEvent>().Publish("all");

            Assert.Equal(new[] { "mine", "all" }, received);
        }

        [Fact]
        public async Task PublishAsync_CompletesAfterBackgroundSubscriberRan()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var ran = 0;
            // The sleep makes the subscriber finish after PublishAsync started. The assertion
            // holds only if PublishAsync waits for background subscribers.
            aggregator.GetEvent<CountEvent>().Subscribe(v => { Thread.Sleep(50); Interlocked.Add(ref ran, v); }, OwsThreadOption.BackgroundThread, true);

            await aggregator.GetEvent<CountEvent>().PublishAsync(7, CancellationToken.None);

            Assert.Equal(7, ran);
        }

        [Fact]
        public async Task SubscriptionTracker_TellsHandlersTheCountPerPatient()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var owner = new object();
            var counts = new List<(Guid, int)>();
            Func<Guid, int, CancellationToken, Task> asyncHandler = (g, c, t) => { counts.Add((g, c)); return Task.CompletedTask; };
            Action<Guid, int> syncHandler = (g, c) => counts.Add((g, c));
            var patient = Guid.NewGuid();
            // The handlers are static per payload type and owner. They are removed before the end
            // so they do not see other tests' subscriptions.
            await OwsEventSubscriptionTracker<TrackedPayload>.AddSubscriptionHandlerAsync(owner, asyncHandler, syncHandler);

            var token = await aggregator.GetEvent<TrackedEvent>().SubscribeAsync(p => { }, OwsThreadOption.PublisherThread, true, patient);
            // A subscription without a patient is counted under Guid.Empty.
            var second = aggregator.GetEvent<TrackedEvent>().Subscribe(p => { }, OwsThreadOption.PublisherThread, true);
            await aggregator.GetEvent<TrackedEvent>().UnsubscribeAsync(token);
            OwsEventSubscriptionTracker<TrackedPayload>.RemoveSubscriptionHandler(owner, asyncHandler, syncHandler);
            // The handlers are gone by now, so this unsubscribe adds no fourth entry.
            aggregator.GetEvent<TrackedEvent>().Unsubscribe(second);

            // Each entry holds the count after the change: the patient goes to 1, Guid.Empty to 1,
            // then the patient back to 0.
            Assert.Equal(new[] { (patient, 1), (Guid.Empty, 1), (patient, 0) }, counts);
        }
    }
}
