using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Xunit;

namespace Framework.Tests
{
    public class NotifyPropertyChangedTests
    {
        public class Node : INotifyPropertyChanged
        {
            private Node _child;
            private int _value;

            public event PropertyChangedEventHandler PropertyChanged;

            public Node Child
            {
                get => _child;
                set { _child = value; RaisePropertyChanged(nameof(Child)); }
            }

            public int Value
            {
                get => _value;
                set { _value = value; RaisePropertyChanged(nameof(Value)); }
            }

            /// <summary>
            /// Has no change event of its own; the pass-through test raises it on the target when
            /// Value changes on the source.
            /// </summary>
            public int Mirror => Value;

            protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [Fact]
        public void Attach_PropertyPath_FollowsReplacedIntermediate_AndStopsAfterDetach()
        {
            var root = new Node { Child = new Node() };
            var oldChild = root.Child;
            var calls = 0;
            var listener = new NotifyPropertyChangedListener();
            // Each step of the path is watched: replacing Child counts as a change and moves the
            // watch to the new child, so three calls are expected.
            listener.Attach(root, r => r.Child.Value, () => calls++);

            root.Child.Value = 1;          // 1
            root.Value = 5;                // other property: no call
            root.Child = new Node();       // 2
            oldChild.Value = 3;            // old child no longer followed
            root.Child.Value = 4;          // 3
            listener.Detach(root);
            root.Child.Value = 6;

            Assert.Equal(3, calls);
        }

        [Fact]
        public void Attach_ClosurePath_StartsAtGivenSource()
        {
            var source = new Node { Child = new Node() };
            var calls = 0;
            var listener = new NotifyPropertyChangedListener();
            // The closure's first member, source, is taken as the root, so the path below it is
            // watched like r => r.Child.Value.
            listener.Attach(source, () => source.Child.Value, () => calls++);

            source.Child.Value = 2;

            Assert.Equal(1, calls);
        }

        [Fact]
        public void AttachPassThrough_RaisesTargetProperty()
        {
            var source = new Node();
            var target = new Node();
            var raised = new List<string>();
            target.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            var listener = new NotifyPropertyChangedTalkThroughListener();
            // AttachPassThrough returns the listener, so calls chain. Without a target property
            // the source's name is raised, hence "Child"; DetachAll ends both, so the later change
            // of Value adds nothing.
            listener.AttachPassThrough(source, s => s.Value, target, t => t.Mirror).AttachPassThrough(source, s => s.Child, target);

            source.Value = 1;
            source.Child = new Node();
            listener.DetachAll();
            source.Value = 2;

            Assert.Equal(new[] { "Mirror", "Child" }, raised);
        }

        /// <summary>The toolbars' widget view factories (091's frame type widget) take the listener factory from the start's container.</summary>
        [Fact]
        public void TheStartsContainer_GivesTheListenerFactory_ThatMakesListeners()
        {
            var bootstrapper = new OwsBootstrapper(new IOwsBootstrapperConfiguration[0], OwsBootstrapper.Disabled, null, null, ModuleExecutionContext.Client);
            bootstrapper.Run();
            try
            {
                var source = new Node();
                var calls = 0;
                bootstrapper.Container.Resolve<INotifyPropertyChangedListenerFactory>().Create().Attach(source, () => source.Value, () => calls++);

                source.Value = 1;

                Assert.Equal(1, calls);
            }
            finally
            {
                // In finally, so a failed assertion still shuts the bootstrapper down.
                bootstrapper.Shutdown();
            }
        }
    }
}
