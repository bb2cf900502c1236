using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Xunit;

namespace Framework.Tests
{
    public class ProgressAndSubscriptionManagerTests
    {
        [Fact]
        public void ProgressSequence_PublishesPercentOfRange_AndEndsOnDispose()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var seen = new List<string>();
            aggregator.GetEvent<ProgressStartEvent>().Subscribe(t => seen.Add($"start {t.Description} {t.ProgressValue}"), true);
            aggregator.GetEvent<ProgressEvent>().Subscribe(t => seen.Add($"progress {t.ProgressValue}"), true);
            aggregator.GetEvent<ProgressEndEvent>().Subscribe(t => seen.Add($"end {t.ProgressValue}"), true);

            using (var sequence = new ProgressSequence(aggregator))
            {
                // With 4 as the range's end, step 1 is published as 25 percent and step 3 as 75;
                // disposing the sequence publishes the end at 100.
                sequence.PublishStart("loading", 0, 0, 4);
                sequence.PublishProgress(1);
                sequence.PublishProgress(3);
            }

            Assert.Equal(new[] { "start loading 0", "progress 25", "progress 75", "end 100" }, seen);
        }

        [Fact]
        public async Task WeakEventSubscriptionManager_UnsubscribeAllAsync_EndsItsSubscriptions()
        {
            IOwsEventAggregator aggregator = new OwsEventAggregator();
            var received = new List<string>();
            var manager = new OwsWeakEventSubscriptionManager(this, aggregator);
            await manager.SubscribeAsync<TextEvent, string>(Received(received), threadOption: OwsThreadOption.PublisherThread);
            var patient = Guid.NewGuid();
            // The second subscription is given the guid; "a" is published with a different one and
            // is expected only once, so only the first subscription receives it.
            await manager.SubscribeAsync<TextEvent, string>(Received(received), patient, default, OwsThreadOption.PublisherThread);

            aggregator.GetEvent<TextEvent>().Publish("a", Guid.NewGuid());
            await manager.UnsubscribeAllAsync();
            // After UnsubscribeAllAsync, "b" must reach neither subscription.
            aggregator.GetEvent<TextEvent>().Publish("b");

            Assert.Equal(new[] { "a" }, received);
        }

        // The handlers are methods of this test object, which the test keeps alive.
        private Action<string> Received(List<string> received)
        {
            _received = received;
            return OnReceived;
        }

        /// <summary>
        /// Set by Received; both subscriptions write to this one list.
        /// </summary>
        private List<string> _received;

        private void OnReceived(string text) => _received.Add(text);
    }
}
