using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Xunit;

namespace Shell.Tests
{
    public class LayoutManagerTests
    {
        /// <summary>
        /// Shared between the helper and the tests, so a test can subscribe to the events of the
        /// manager it creates.
        /// </summary>
        private readonly OwsEventAggregator _eventAggregator = new OwsEventAggregator();

        private LayoutManager CreateManager(OwsContainer container = null)
        {
            return new LayoutManager(container ?? new OwsContainer(), _eventAggregator);
        }

        [Fact]
        public void Views_are_kept_per_region_in_registration_order()
        {
            var manager = CreateManager();
            var toolbar1 = new LayoutableView(new object(), ContextCategory.Toolbar);
            var toolbar2 = new LayoutableView(new object(), ContextCategory.Toolbar);
            var gallery = new LayoutableView(new object(), ContextCategory.MediaGallery);

            manager.RegisterView(toolbar1);
            manager.RegisterView(gallery);
            manager.RegisterView(toolbar2);

            Assert.Equal(new[] { toolbar1, toolbar2 }, manager.GetRegisteredViewsByCategory(ContextCategory.Toolbar));
            Assert.Equal(new[] { gallery }, manager.GetRegisteredViewsByCategory(ContextCategory.MediaGallery));
            // A category with no views gives an empty sequence, not null.
            Assert.Empty(manager.GetRegisteredViewsByCategory(ContextCategory.Top));
            // The full list keeps the overall registration order across categories, not a
            // per-category grouping.
            Assert.Equal(new[] { toolbar1, gallery, toolbar2 }, manager.GetRegisteredViews());
            Assert.Same(gallery, manager.GetRegisteredViewById(gallery.Id));
        }

        [Fact]
        public void A_view_with_combined_categories_is_in_each_region()
        {
            var manager = CreateManager();
            // The categories are flags, so a view combined with | is expected in every region it
            // names.
            var view = new LayoutableView(new object(), ContextCategory.Workspace3D | ContextCategory.Workspace3DToolbar);

            manager.RegisterView(view);

            Assert.Contains(view, manager.GetRegisteredViewsByCategory(ContextCategory.Workspace3D));
            Assert.Contains(view, manager.GetRegisteredViewsByCategory(ContextCategory.Workspace3DToolbar));
        }

        [Fact]
        public void Registering_twice_and_unregistering_unknown_views_are_refused()
        {
            var manager = CreateManager();
            var view = new LayoutableView(new object(), ContextCategory.Top);

            Assert.True(manager.TryRegisterView(view));
            // A second TryRegisterView returns false; RegisterView on the same view then neither
            // throws nor adds a second entry.
            Assert.False(manager.TryRegisterView(view));
            manager.RegisterView(view);
            Assert.Single(manager.GetRegisteredViews());

            manager.UnregisterView(view);

            Assert.False(manager.TryUnregisterView(view));
            // Unlike TryUnregisterView, UnregisterView throws for a view that is not registered.
            Assert.Throws<InvalidOperationException>(() => manager.UnregisterView(view));
            Assert.Null(manager.GetRegisteredViewById(view.Id));
        }

        [Fact]
        public void Current_workspace_is_the_workspace_shown_last_and_falls_back_when_it_goes()
        {
            var manager = CreateManager();
            var published = new List<LayoutableView>();
            // Every WorkspaceChangedEvent is recorded, including the null sent when no workspace
            // is left.
            _eventAggregator.GetEvent<LayoutEvents.WorkspaceChangedEvent>().Subscribe(published.Add, true);
            var home = new LayoutableView(new object(), ContextCategory.HomeScreen);
            var workspace = new LayoutableView(new object(), ContextCategory.Workspace);
            var toolbar = new LayoutableView(new object(), ContextCategory.Toolbar);

            manager.RegisterView(home);
            manager.RegisterView(workspace);
            // A toolbar is not a workspace, so registering it leaves CurrentWorkspace as it was.
            manager.RegisterView(toolbar);

            // The home screen counts as a workspace, and the one registered last is current.
            Assert.Same(workspace, manager.CurrentWorkspace);

            manager.ShowView(home);
            Assert.Same(home, manager.CurrentWorkspace);

            // Removing the current workspace falls back to the one still registered and publishes
            // it.
            manager.UnregisterView(home);
            Assert.Same(workspace, manager.CurrentWorkspace);

            manager.UnregisterView(workspace);
            Assert.Null(manager.CurrentWorkspace);
            // Five events: home and workspace on registration, home on ShowView, workspace as the
            // fallback, and null when the last one goes.
            Assert.Equal(new[] { home, workspace, home, workspace, null }, published);
        }

        [Fact]
        public void Registration_aware_views_are_told_about_registration()
        {
            var manager = CreateManager();
            var view = new RegistrationAwareView();
            var layoutableView = new LayoutableView(view, ContextCategory.Right);

            manager.RegisterView(layoutableView);
            manager.UnregisterView(layoutableView);

            // OnRegistered must come before OnUnregistered, one call each.
            Assert.Equal(new[] { "registered", "unregistered" }, view.Calls);
        }

        [Fact]
        public void Created_view_gets_the_view_model_built_for_the_model()
        {
            var container = new OwsContainer();
            // TestViewModel's constructor takes the TestModel, so the model passed to
            // CreateLayoutableView is expected to reach it.
            container.Register<ITestViewModel, TestViewModel>();
            var manager = CreateManager(container);
            var model = new TestModel();

            var layoutableView = manager.CreateLayoutableView<TestView, ITestViewModel, TestModel>(ContextCategory.Patient, model, "Patient");

            var view = Assert.IsType<TestView>(layoutableView.View);
            Assert.Same(model, ((TestViewModel)view.ViewModel).Model);
            Assert.Equal(ContextCategory.Patient, layoutableView.ContextCategory);
            Assert.Equal("Patient", layoutableView.Description);
            // Creating a layoutable view does not register it.
            Assert.Empty(manager.GetRegisteredViews());
        }

        [Fact]
        public void Visibility_controller_registers_its_view_while_the_workspace_wants_it()
        {
            var manager = CreateManager();
            var controller = new TestVisibilityController(_eventAggregator, manager);
            // The views here are plain strings; IsVisible in the controller tells them apart by
            // value.
            var wanted = new LayoutableView("wanted", ContextCategory.Workspace);
            var other = new LayoutableView("other", ContextCategory.Workspace);

            manager.RegisterView(wanted);
            // Registering the workspace the controller wants registers the controller's own panel.
            Assert.Contains(controller.View, manager.GetRegisteredViews());

            // A workspace it does not want removes the panel again; Changes records true, then
            // false.
            manager.RegisterView(other);
            Assert.DoesNotContain(controller.View, manager.GetRegisteredViews());
            Assert.Equal(new[] { true, false }, controller.Changes);
        }

        private class RegistrationAwareView : IRegistrationAware
        {
            public List<string> Calls { get; } = new List<string>();

            public void OnRegistered() => Calls.Add("registered");

            public void OnUnregistered(bool saveConfiguration) => Calls.Add("unregistered");
        }

        public class TestModel
        {
        }

        public interface ITestViewModel
        {
        }

        public class TestViewModel : ITestViewModel
        {
            public TestViewModel(TestModel model)
            {
                Model = model;
            }

            public TestModel Model { get; }
        }

        public class TestView
        {
            public ITestViewModel ViewModel { get; set; }
        }

        private class TestVisibilityController : DockableViewVisibiltyControllerBase
        {
            public TestVisibilityController(IOwsEventAggregator eventAggregator, ILayoutManager layoutManager)
                : base(eventAggregator, layoutManager)
            {
            }

            public LayoutableView View { get; } = new LayoutableView("panel", ContextCategory.QuickControl);

            public List<bool> Changes { get; } = new List<bool>();

            protected override LayoutableView LayoutableView => View;

            /// <summary>
            /// The cast holds only because every view in this test is a string.
            /// </summary>
            protected override bool IsVisible(LayoutableView layoutableView) => (string)layoutableView.View == "wanted";

            protected override void VisibilityChanged(bool isVisible) => Changes.Add(isVisible);
        }
    }
}
