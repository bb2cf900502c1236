using VelnoLin.Presentation.Controls.Contracts.OpenMedia;
using VelnoLin.Presentation.Controls.OpenMedia;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Presentation.Tests
{
    public class OpenMediaRegistrarTests
    {
        [Fact]
        public void RegisteringAgain_KeepsTheFirstPosition_AndReplacesTheDescription()
        {
            // Kept so the description set registered under the workspace type can be read back.
            var resources = new UiResourceRegistrar();
            var registrar = new OpenMediaRegistrar(resources);

            registrar.RegisterWorkspaceInOpenMediaControl("Lightdesk", null, "Light desk", "icon", "brush", "open", "cannot open", "Light-desk");
            registrar.RegisterWorkspaceInOpenMediaControl("CompareDesk", null, "Compare", "icon2", "brush2", "open", "cannot open", "Compare");
            // The same type again: it keeps its first position, and its description is replaced.
            registrar.RegisterWorkspaceInOpenMediaControl("Lightdesk", null, "Light desk 2", "icon", "brush", "open", "cannot open", "Light-desk");

            Assert.Equal(new[] { "Lightdesk", "CompareDesk" }, registrar.RegisteredWorkspaceTypes);
            var description = resources.GetUiDescriptionSet<OpenMediaUiDescriptionSet>("Lightdesk");
            Assert.Equal("Light desk 2", description.DisplayName);
            Assert.Equal("cannot open", description.ToolTipDisabled);
        }

        [Fact]
        public void RegisteringWithoutName_IsRejected()
        {
            var registrar = new OpenMediaRegistrar(new UiResourceRegistrar());

            // An empty workspace type throws ArgumentException.
            Assert.Throws<System.ArgumentException>(() => registrar.RegisterWorkspaceInOpenMediaControl("", null, "x", null, null, null, null, null));
        }
    }
}
