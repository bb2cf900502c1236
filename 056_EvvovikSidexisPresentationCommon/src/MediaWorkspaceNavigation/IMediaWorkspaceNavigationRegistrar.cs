using VelnoLin.Business.MediaManagement.Contracts.MediaSession;

namespace Evvovik.Sidexis.Presentation.Common.Contracts.MediaWorkspaceNavigation
{
    /// <summary>
    /// Registry to store information regarding media workspaces used for navigation among media workspaces
    /// Workspace specific information that is used to navigate to the specified workspace in the MediaWorkspace.
    /// A workspace can register itself automatically by registering a UIWorkspaceFactory via OWS regiServer.AppCatalog.RegisterWorkspaceFactory(...).
    /// The registration in the MediaWorkspace navigation is at workspace creation time. This registration can be requested / read from UiWorkspaceFactory. A factory can provide an information whether this factory is implementing a dynamic workspace which is able to contain many different media views
    /// </summary>
    public interface IMediaWorkspaceNavigationRegistrar
    {
        /// <summary>
        /// Explicit registration of navigable workspace on <see cref="IMediaWorkspaceNavigationViewModel"/> in case the barebone implementation has not been registered automatically
        /// </summary>
        /// <param name="logicalTypeName">the logical media workspace type name</param>
        /// <param name="categoryInfo">descriptive workspace category info with category type and optional region</param>
        /// <param name="displayName">the display name of the media workspace type in the MediaWorkspace navigation</param>
        /// <param name="iconResourceKey">the icon resource key of the media workspace type in the MediaWorkspace navigation to display</param>
        /// <param name="iconBrushResourceKey">the icon brush resource key to be used to color the displayed MediaWorkspace navigation icon</param>
        void RegisterWorkspaceForMediaWorkspaceNavigation(string logicalTypeName,
            WorkspaceCategoryInfo categoryInfo,
            string displayName, string iconResourceKey,
            string iconBrushResourceKey);

        /// <summary>
        /// Returns the registered ui description set for the specified key
        /// </summary>
        /// <param name="key">the (unique) key of a workspace navigation view element</param>
        /// <returns>the resulting ui description set</returns>
        NavigationUiDescriptionSet GetUiDescriptionSet(string key);
    }
}
