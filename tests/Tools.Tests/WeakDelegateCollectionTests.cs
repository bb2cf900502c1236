using System;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Tools.Weak;
using Xunit;

namespace Tools.Tests
{
    public class WeakDelegateCollectionTests
    {
        private readonly List<string> _calls = new List<string>();

        private void OnFirst(object sender, EventArgs e) => _calls.Add("first");

        private void OnSecond(object sender, EventArgs e) => _calls.Add("second");

        [Fact]
        public void ForEach_CallsTheHandlersOfTheKeyInOrder_AndRemoveDropsOne()
        {
            var collection = new WeakDelegateCollection();
            // Handlers are grouped by key. With a null context, ForEach calls them directly in the
            // order they were added.
            collection.Add(new EventHandler(OnFirst), null, "ShowDeletedPatients");
            collection.Add(new EventHandler(OnSecond), null, "ShowDeletedPatients");
            collection.Add(new EventHandler(OnSecond), null, "PreselectedDoctor");

            collection.ForEach<EventHandler>("ShowDeletedPatients", handler => handler(null, EventArgs.Empty));
            Assert.Equal(new[] { "first", "second" }, _calls);

            _calls.Clear();
            // A new delegate over the same method and target removes the stored one, so matching
            // is by method and target, not by instance.
            collection.Remove(new EventHandler(OnFirst), null, "ShowDeletedPatients");
            collection.ForEach<EventHandler>("ShowDeletedPatients", handler => handler(null, EventArgs.Empty));
            Assert.Equal(new[] { "second" }, _calls);
        }

        [Fact]
        public void ForEach_SkipsHandlersOfAnotherDelegateType()
        {
            var collection = new WeakDelegateCollection();
            collection.Add(new EventHandler(OnFirst), null, "Key");

            // A handler stored under another delegate type is skipped without error.
            collection.ForEach<EventHandler<UnhandledExceptionEventArgs>>("Key", handler => handler(null, null));

            Assert.Empty(_calls);
        }

        [Fact]
        public void HandlerAddedWithAContext_IsPostedToIt()
        {
            var collection = new WeakDelegateCollection();
            var context = new RecordingContext();
            // With a context, ForEach posts the call instead of running it.
            collection.Add(new EventHandler(OnFirst), context, "Key");

            collection.ForEach<EventHandler>("Key", handler => handler(null, EventArgs.Empty));
            Assert.Empty(_calls);

            context.RunPosted();
            Assert.Equal(new[] { "first" }, _calls);
        }

        /// <summary>
        /// Queues posted calls until RunPosted runs them.
        /// </summary>
        private sealed class RecordingContext : SynchronizationContext
        {
            private readonly List<Action> _posted = new List<Action>();

            public override void Post(SendOrPostCallback d, object state) => _posted.Add(() => d(state));

            public void RunPosted() => _posted.ForEach(a => a());
        }
    }
}

namespace Tools.Tests
{
    public class WeakEventHandlerFactoryTests
    {
        private event EventHandler Flash;

        private int _calls;

        private void OnFlash(object sender, EventArgs e) => _calls++;

        [Fact]
        public void AddingTwiceAfterRemove_AttachesTheHandlerOnce()
        {
            // Removing a handler that was never added is harmless. The sequence add, remove, add
            // leaves exactly one handler attached.
            Flash -= WeakEventHandlerFactory.RemoveHandler(new EventHandler(OnFlash));
            Flash += WeakEventHandlerFactory.AddHandler(new EventHandler(OnFlash));
            Flash -= WeakEventHandlerFactory.RemoveHandler(new EventHandler(OnFlash));
            Flash += WeakEventHandlerFactory.AddHandler(new EventHandler(OnFlash));

            Flash?.Invoke(this, EventArgs.Empty);
            Assert.Equal(1, _calls);

            // RemoveHandler given a fresh delegate still detaches the earlier wrapper, leaving no
            // invocation list.
            Flash -= WeakEventHandlerFactory.RemoveHandler(new EventHandler(OnFlash));
            Assert.Null(Flash);
        }
    }
}
