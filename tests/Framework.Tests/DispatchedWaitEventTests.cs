using System.Collections.Generic;
using System.Threading;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Framework.Tests
{
    public class DispatchedWaitEventTests
    {
        private readonly List<string> _received = new List<string>();

        private void OnText(string text) => _received.Add(text);

        [Fact]
        public void DispatchedWait_RunsTheSubscriberThroughTheUiContextBeforePublishReturns()
        {
            var uiContext = new RecordingContext();
            var previous = SynchronizationContext.Current;
            IOwsEventAggregator aggregator;
            // The aggregator is built while the recording context is current. The previous context
            // is restored in finally so the recording context does not leak into other tests.
            SynchronizationContext.SetSynchronizationContext(uiContext);
            try
            {
                aggregator = new OwsEventAggregator();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            aggregator.GetEvent<TextEvent>().Subscribe(OnText, OwsThreadOption.DispatchedWait, true);
            aggregator.GetEvent<TextEvent>().Publish("selected");

            Assert.Equal(new[] { "selected" }, _received);
            // One Send and no Post: the subscriber ran synchronously through the context before
            // Publish returned.
            Assert.Equal(1, uiContext.Sends);
            Assert.Equal(0, uiContext.Posts);
        }

        [Fact]
        public void DispatchedWait_WithoutUiContext_RunsOnThePublisherThread()
        {
            var previous = SynchronizationContext.Current;
            IOwsEventAggregator aggregator;
            // With no context current at construction, DispatchedWait calls the subscriber on the
            // publishing thread.
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                aggregator = new OwsEventAggregator();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            aggregator.GetEvent<TextEvent>().Subscribe(OnText, OwsThreadOption.DispatchedWait, true);
            aggregator.GetEvent<TextEvent>().Publish("selected");

            Assert.Equal(new[] { "selected" }, _received);
        }

        private sealed class RecordingContext : SynchronizationContext
        {
            public int Sends { get; private set; }

            public int Posts { get; private set; }

            public override void Send(SendOrPostCallback d, object state)
            {
                Sends++;
                d(state);
            }

            /// <summary>
            /// Post only counts and never runs the callback, so a dispatch through Post would leave
            /// _received empty.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                Posts++;
            }
        }
    }
}
