using VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation
{
    /// <summary>
    /// Describes the UI for a mediaWorkspace navigation item
    /// </summary>
    public class NavigationUiDescriptionSet : UiDescriptionSet
    {
        /// <inheritdoc />
        public NavigationUiDescriptionSet(string displayName, string iconResourceKey, string iconBrushResourceKey)
            : base(iconResourceKey, iconBrushResourceKey, displayName)
        {
        }
    }
}
