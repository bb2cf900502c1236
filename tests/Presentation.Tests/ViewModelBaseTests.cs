using System.Collections.Generic;
using VelnoLin.Presentation.Common;
using Xunit;

namespace Presentation.Tests
{
    public class ViewModelBaseTests
    {
        private sealed class Model
        {
        }

        /// <summary>
        /// Records each ModelChanged call as "changed:&lt;old not null&gt;-&gt;&lt;new not
        /// null&gt;:current=&lt;Model already returns the new value&gt;". This lets the test check
        /// that the property is updated before the hook runs.
        /// </summary>
        private sealed class TestViewModel : ViewModelBase<Model>
        {
            public readonly List<string> Calls = new List<string>();
            public int DisposeCalls;

            protected override void ModelChanged(Model oldModel, Model newModel)
            {
                base.ModelChanged(oldModel, newModel);
                Calls.Add("changed:" + (oldModel != null) + "->" + (newModel != null) + ":current=" + ReferenceEquals(Model, newModel));
            }

            public void Notify(string name) => OnPropertyChanged(name);

            protected override void Dispose(bool isDisposing)
            {
                DisposeCalls++;
                base.Dispose(isDisposing);
            }
        }

        [Fact]
        public void SettingModel_CallsModelChangedWithNewModelInPlace_ThenRaisesModel()
        {
            var viewModel = new TestViewModel();
            var raised = new List<string>();
            viewModel.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);

            var first = new Model();
            viewModel.Model = first;
            // Assigning the same instance again must neither call ModelChanged nor raise
            // PropertyChanged. That is why both lists below hold two entries, not three.
            viewModel.Model = first;
            viewModel.Model = null;

            Assert.Equal(new[] { "changed:False->True:current=True", "changed:True->False:current=True" }, viewModel.Calls);
            Assert.Equal(new[] { "Model", "Model" }, raised);
        }

        [Fact]
        public void OnPropertyChanged_RaisesTheGivenName()
        {
            var viewModel = new TestViewModel();
            string raised = null;
            viewModel.PropertyChanged += (sender, args) => raised = args.PropertyName;

            viewModel.Notify("Title");

            Assert.Equal("Title", raised);
        }

        [Fact]
        public void Dispose_RunsOnce()
        {
            var viewModel = new TestViewModel();

            viewModel.Dispose();
            // The second Dispose must not reach Dispose(bool) again, so the counter stays at 1.
            viewModel.Dispose();

            Assert.Equal(1, viewModel.DisposeCalls);
        }
    }
}
