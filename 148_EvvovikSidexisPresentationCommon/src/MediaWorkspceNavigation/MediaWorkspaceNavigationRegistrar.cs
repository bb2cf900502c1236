/*
 * Records and looks up navigation UI data for workspaces by logical type name, using a shared UI
 * resource registrar. Registering stores the category info and a description set (display name,
 * icon key, brush key) under that name, and GetUiDescriptionSet reads the description set back
 * with the same name.
 */
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspceNavigation;

public class MediaWorkspaceNavigationRegistrar : IMediaWorkspaceNavigationRegistrar
{
    private readonly IUiResourceRegistrar _uiResourceRegistrar;

    /// <summary>
    /// Initializes a new instance of the <see cref="MediaWorkspaceNavigationRegistrar"/> class.
    /// </summary>
    public MediaWorkspaceNavigationRegistrar(IUiResourceRegistrar uiResourceRegistrar)
    {
        _uiResourceRegistrar = uiResourceRegistrar;
    }

    /// <summary>
    /// Registers the logicalTypeName to the workspace.
    /// </summary>
    public void RegisterWorkspaceForMediaWorkspaceNavigation(string logicalTypeName, VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceCategoryInfo categoryInfo, string displayName, string iconResourceKey, string iconBrushResourceKey)
    {
        // Both values go under the same key. The generic lookup in GetUiDescriptionSet asks by
        // type, so the NavigationUiDescriptionSet is what it requests.
        _uiResourceRegistrar.Register(logicalTypeName, categoryInfo);
        _uiResourceRegistrar.Register(logicalTypeName, new NavigationUiDescriptionSet(displayName, iconResourceKey, iconBrushResourceKey));
    }

    public NavigationUiDescriptionSet GetUiDescriptionSet(string key)
    {
        return _uiResourceRegistrar.GetUiDescriptionSet<NavigationUiDescriptionSet>(key);
    }
}
