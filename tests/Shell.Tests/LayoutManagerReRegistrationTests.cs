using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Layout;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Events;
using Xunit;

namespace Shell.Tests
{
    public class LayoutManagerReRegistrationTests
    {
        [Fact]
        public void A_cached_view_registered_again_becomes_the_current_workspace_again()
        {
            // The home screen model registers its cached view each time the home screen is shown.
            var manager = new LayoutManager(new OwsContainer(), new OwsEventAggregator());
            var home = new LayoutableView(new object(), ContextCategory.HomeScreen);
            var workspace = new LayoutableView(new object(), ContextCategory.Workspace);
            manager.RegisterView(home);
            manager.RegisterView(workspace);

            // A view that is already registered is not added again and does not throw, yet it
            // becomes the current workspace again; the list stays home, workspace.
            manager.RegisterView(home);

            Assert.Same(home, manager.CurrentWorkspace);
            Assert.Equal(new[] { home, workspace }, manager.GetRegisteredViews());
        }
    }
}
