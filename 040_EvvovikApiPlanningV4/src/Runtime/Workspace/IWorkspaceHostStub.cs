using System.Windows;

namespace Evvovik.Api.Planning.V4.Runtime.Workspace
{
    /// <summary>
    /// The program's workspace that hosts an extension's view.
    /// </summary>
    public interface IWorkspaceHostStub
    {
        /// <summary>
        /// Closes the workspace and goes back to the examination (or patient selection) phase.
        /// </summary>
        void Close();

        /// <summary>
        /// The extension's view shown in the workspace.
        /// </summary>
        UIElement TryGetWorkspaceView();
    }
}
