using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Widgets;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Extensions;
using VelnoLin.Shell.Widgets.Toolbar;
using VelnoLin.Tools.Extensions.Container;
using Xunit;

namespace Shell.Tests
{
    public class WidgetTests
    {
        /// <summary>
        /// Category defines no equality, so the Contains filters below match these instances by
        /// reference.
        /// </summary>
        private static readonly IRegistrationCategory LightDesk = new Category("LightDesk");
        private static readonly IRegistrationCategory PrintPreview = new Category("PrintPreview");

        [Fact]
        public void Registered_command_widgets_are_kept_with_their_visualization()
        {
            var container = new OwsContainer();

            container.RegisterCommandWidget<FrameWidget>(new[] { LightDesk, PrintPreview }, WidgetCategories.ViewFilter, "icon.png", "UIControls_Icon",
                "Enabled", "Disabled", "AnalysisGroupFilter");
            // The toggle registration takes one category and a display name, which becomes
            // Category.DisplayName.
            container.RegisterToggleCommandWidget<FrameToggleWidget>(PrintPreview, "Printer settings", "toggle.png", null, "On", "Off");

            var catalog = container.GetWidgetCatalog();
            var registrations = catalog.Registrations;
            Assert.Equal(2, registrations.Count);
            // Registrations are listed in the order they were made.
            var info = Assert.IsType<CommandWidgetVisualizationInfo>(registrations[0].VisualizationInfo);
            Assert.Equal(new[] { "icon.png", "Enabled", "Disabled", "AnalysisGroupFilter" }, new[] { info.Icon, info.ToolTip, info.DisabledToolTip, info.PreferredToolbarGroupName });
            Assert.False(info.IsToggle);
            Assert.Equal(WidgetCategories.ViewFilter, registrations[0].Category.Type);
            // The context type is the generic argument of the widget base: FrameWidget derives
            // from CommandWidgetModelBase<Frame>.
            Assert.Equal(typeof(Frame), registrations[0].ContextType);
            Assert.True(((CommandWidgetVisualizationInfo)registrations[1].VisualizationInfo).IsToggle);
            Assert.Equal("Printer settings", registrations[1].Category.DisplayName);
            // The catalog returned here is the same instance the container resolves as
            // IWidgetCatalog.
            Assert.Same(catalog, container.Resolve<IWidgetCatalog>());
        }

        [Fact]
        public void Catalog_hands_out_ready_widgets_of_the_wanted_toolbars_for_the_context()
        {
            var container = new OwsContainer();
            container.RegisterCommandWidget<FrameWidget>(new[] { LightDesk }, WidgetCategories.ViewFilter, "icon");
            container.RegisterCommandWidget<FrameToggleWidget>(new[] { PrintPreview }, WidgetCategories.Zoom, "icon");
            container.RegisterCommandWidget<WorkspaceWidget>(new[] { LightDesk }, WidgetCategories.Toolbar, "icon");
            var catalog = container.GetWidgetCatalog();
            // The filter sees the registration categories of each widget; FrameToggleWidget fails
            // it, and WorkspaceWidget is left out because its context is Workspace, not Frame.
            Func<IEnumerable<IRegistrationCategory>, bool> lightDeskOnly = categories => categories.Contains(LightDesk);
            var frame = new Frame { IsUsable = true };

            var widgets = catalog.Get(frame, lightDeskOnly).ToList();

            var widget = Assert.IsType<FrameWidget>(Assert.Single(widgets));
            Assert.Same(frame, widget.Context);
            Assert.Equal(WidgetCategories.ViewFilter, widget.Category.Type);
            // The catalog hands back the same widget instance for another ready frame instead of
            // building a new one.
            Assert.Same(widget, catalog.Get(new Frame { IsUsable = true }, lightDeskOnly).Single());
            // When the widget is not ready for the context, it is left out, and the cached widget
            // is reset to a null Context.
            Assert.Empty(catalog.Get(new Frame { IsUsable = false }, lightDeskOnly));
            Assert.Null(widget.Context);
            // A null context yields no widget.
            Assert.Empty(catalog.Get<Frame>(null, lightDeskOnly));
        }

        [Fact]
        public void Catalog_builds_a_widget_that_takes_a_string_id_with_the_id_of_its_registration()
        {
            var container = new OwsContainer();
            // WorkspaceWidget's constructor takes a string id, which the catalog must supply.
            container.RegisterCommandWidget<WorkspaceWidget>(new[] { PrintPreview }, WidgetCategories.Command, "icon");

            var widget = Assert.Single(container.GetWidgetCatalog().Get(new Workspace(), categories => true));

            // The id supplied is the registration's id, here the type name.
            Assert.Equal(nameof(WorkspaceWidget), widget.Id);
            Assert.Equal(WidgetCategories.Command, widget.Category.Type);
        }

        [Fact]
        public void Command_runs_only_while_the_widget_can_execute()
        {
            var widget = new FrameWidget(new WidgetCategoryModel());
            var updates = 0;
            widget.CanExecuteChangedCallback = () => updates++;

            // With no context, Execute does nothing and does not throw, so CanExecuteCommand,
            // which reads Context.IsUsable, is not reached.
            widget.Execute();
            Assert.Equal(0, widget.Executed);

            widget.Context = new Frame { IsUsable = true };
            widget.Execute();
            Assert.Equal(1, widget.Executed);

            // The one update came from setting Context; changing the frame raises no callback, so
            // CanExecute has to be asked again.
            widget.Context.IsUsable = false;
            Assert.False(widget.CanExecute());
            Assert.Equal(1, updates);
        }

        [Fact]
        public void Clone_starts_without_context_and_subscribers()
        {
            var widget = new FrameWidget(new WidgetCategoryModel()) { Context = new Frame() };
            var notified = 0;
            widget.PropertyChanged += (sender, args) => notified++;

            var clone = (FrameWidget)widget.Clone();
            clone.Context = new Frame();

            // A clone of a widget that has a context starts with none.
            Assert.Null(((FrameWidget)widget.Clone()).Context);
            // The clone setting its context does not reach subscribers of the original.
            Assert.Equal(0, notified);
            Assert.NotSame(widget, clone);
        }

        [Fact]
        public void Toolbar_resets_the_widgets_it_drops()
        {
            var toolbar = new ToolbarModel();
            var kept = new FrameWidget(new WidgetCategoryModel()) { Context = new Frame() };
            var dropped = new FrameWidget(new WidgetCategoryModel()) { Context = new Frame() };

            toolbar.SetWidgets(new IWidgetModel[] { kept, dropped });
            // Widgets dropped by a later SetWidgets are reset to a null Context, while the kept
            // one keeps its context.
            toolbar.SetWidgets(new IWidgetModel[] { kept });

            Assert.Equal(new IWidgetModel[] { kept }, toolbar.Widgets);
            Assert.NotNull(kept.Context);
            Assert.Null(dropped.Context);
        }

        [Fact]
        public void Widget_controller_puts_the_collected_widgets_into_the_toolbar()
        {
            var policy = new Policy();
            var toolbar = new ToolbarModel();
            var controller = new WidgetController(policy, null, toolbar);
            var widget = new FrameWidget(new WidgetCategoryModel());

            // The controller's constructor sets this callback; invoking it is what fills the
            // toolbar.
            policy.UpdateWidgetRequiredCallback(new IWidgetModel[] { widget }, true);

            Assert.Same(toolbar, controller.ToolbarModel);
            Assert.Equal(new IWidgetModel[] { widget }, toolbar.Widgets);
        }

        public class Frame
        {
            public bool IsUsable { get; set; }
        }

        public class Workspace
        {
        }

        public class FrameWidget : CommandWidgetModelBase<Frame>
        {
            public FrameWidget(WidgetCategoryModel category)
                : base("Frame", category)
            {
            }

            public int Executed { get; private set; }

            /// <summary>
            /// Keep the base check first: with a null context, evaluating context.IsUsable would
            /// throw.
            /// </summary>
            public override bool IsReadyForContext(Frame context) => base.IsReadyForContext(context) && context.IsUsable;

            protected override bool CanExecuteCommand() => Context.IsUsable;

            protected override void ExecuteCommand() => Executed++;
        }

        public class FrameToggleWidget : ToggleCommandWidgetModelBase<Frame>
        {
            public FrameToggleWidget(WidgetCategoryModel category)
                : base("Toggle", category)
            {
            }

            public override bool IsChecked => false;

            protected override bool CanExecuteCommand() => true;

            protected override void ExecuteCommand()
            {
            }
        }

        // Takes its id as the print widgets (026) take theirs.
        public class WorkspaceWidget : CommandWidgetModelBase<Workspace>
        {
            public WorkspaceWidget(string id, WidgetCategoryModel category)
                : base(id, category)
            {
            }

            protected override bool CanExecuteCommand() => true;

            protected override void ExecuteCommand()
            {
            }
        }

        private class Category : IRegistrationCategory
        {
            public Category(string name) => Name = name;

            public string Name { get; }
        }

        private class Policy : IWidgetCollectPolicy
        {
            public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }
        }
    }
}
