namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// The factory of the workspaces.
    /// </summary>
    public interface IWorkspaceFactory
    {
        /// <summary>
        /// This creates the workspace and shows it in one step. Pass it the handle returned by
        /// IWorkspaceRegistrar.RegisterWorkspaceType.
        /// </summary>
        void CreateAndShowWorkspace(IWorkspaceCreationHandle workspace);
    }
}
