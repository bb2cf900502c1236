namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// Handle returned by <see cref="IWorkspaceRegistrar.RegisterWorkspaceType"/>; pass it to
    /// <see cref="IWorkspaceFactory"/> to create workspaces of the registered type.
    /// </summary>
    public interface IWorkspaceCreationHandle
    {
    }
}
