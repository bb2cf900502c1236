using System.Collections.Generic;
using VelnoLin.Tools.Types;
using Xunit;

namespace Tools.Tests
{
    public class NotifyPropertyChangedBaseTests
    {
        private sealed class Model : NotifyPropertyChangedBase
        {
            private string _name;
            private int _count;
            public readonly List<string> Log = new List<string>();

            public string Name
            {
                get => _name;
                set => CompareSetRaiseProperty(ref _name, value);
            }

            public int Count
            {
                get => _count;
                // The first callback runs before the store and the second after it, then the Count
                // event fires, then the last callback runs.
                set => CompareSetRaiseProperty(ref _count, value, () => Log.Add("before:" + _count), () => Log.Add("after:" + _count),
                    () => Count, () => Log.Add("notified"));
            }

            public void RaiseCountByLambda() => RaisePropertyChanged(() => Count);
        }

        private sealed class CallerShapes : NotifyPropertyChangedBase
        {
            private bool _hasChanges;
            private object _inner;
            private double _angle;
            public int Updates;

            public bool HasChanges
            {
                get => _hasChanges;
                // The string-name overload is used here. Its callback also raises Summary, because
                // Summary is derived from HasChanges.
                set => CompareSetRaiseProperty(ref _hasChanges, value, null, null, nameof(HasChanges), () => RaisePropertyChanged(nameof(Summary)), this);
            }

            public string Summary => _hasChanges ? "changed" : "clean";

            public object Inner
            {
                get => _inner;
                // Inner's change callback adds 10 to Updates.
                set => CompareSetRaiseProperty(ref _inner, value, null, null, () => Inner, OnInnerChanged, null);
            }

            public double Angle
            {
                get => _angle;
                // Angle's callback adds 1 to Updates, and only when the value really changes.
                set => CompareSetRaiseProperty(ref _angle, value, UpdateTilt, () => Angle);
            }

            private void OnInnerChanged() => Updates += 10;

            private void UpdateTilt() => Updates++;
        }

        [Fact]
        public void CompareSetRaiseProperty_CallerOverloads_NotifyTheNamedAndDependentProperties()
        {
            var model = new CallerShapes();
            var raised = new List<string>();
            model.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);

            model.HasChanges = true;
            model.Inner = "frame";
            model.Angle = 12.5;
            // Setting the same angle again raises nothing and skips UpdateTilt, so Updates ends at
            // 10 + 1 = 11.
            model.Angle = 12.5;

            // One event per changed property, plus Summary raised from the HasChanges callback.
            Assert.Equal(new[] { "HasChanges", "Summary", "Inner", "Angle" }, raised);
            Assert.Equal(11, model.Updates);
        }

        [Fact]
        public void CompareSetRaiseProperty_RaisesOnlyOnRealChange()
        {
            var model = new Model();
            var raised = new List<string>();
            model.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);

            model.Name = "a";
            // An equal value raises no event.
            model.Name = "a";
            model.Name = "b";

            Assert.Equal(new[] { "Name", "Name" }, raised);
            Assert.Equal("b", model.Name);
        }

        [Fact]
        public void CompareSetRaiseProperty_RunsCallbacksAroundTheStoreAndTheNotification()
        {
            var model = new Model();
            model.PropertyChanged += (sender, args) => model.Log.Add("event:" + args.PropertyName);

            model.Count = 5;
            // Setting 5 again is a no-op, so the log holds only one round.
            model.Count = 5;

            Assert.Equal(new[] { "before:0", "after:5", "event:Count", "notified" }, model.Log);
        }

        [Fact]
        public void RaisePropertyChanged_WithLambda_UsesThePropertyName()
        {
            var model = new Model();
            string name = null;
            model.PropertyChanged += (sender, args) => name = args.PropertyName;

            // The event carries the member name taken from the lambda.
            model.RaiseCountByLambda();

            Assert.Equal("Count", name);
        }
    }
}
