using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    /// <summary>Registers the workspace types the open-media control offers, in the order they are shown.</summary>
    public interface IOpenMediaRegistrar
    {
        /// <summary>
        /// Offers the workspace type <paramref name="logicalTypeName"/> in the open-media control
        /// under <paramref name="categoryInfo"/>. Registering a type again replaces its entry.
        /// </summary>
        void RegisterWorkspaceInOpenMediaControl(string logicalTypeName, WorkspaceCategoryInfo categoryInfo, string displayName,
            string iconResourceKey, string iconBrushResourceKey, string toolTipEnabled, string toolTipDisabled, string displayNameWithHyphen);

        /// <summary>The registered workspace types, in registration order.</summary>
        IReadOnlyList<string> RegisteredWorkspaceTypes { get; }
    }
}
