namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// Represents the controller for created workspaces.
    /// </summary>
    public interface IWorkspaceController
    {
        /// <summary>
        /// Show and Close act on the workspace created through IWorkspaceFactory.
        /// </summary>
        void Show();

        void Close();
    }
}
