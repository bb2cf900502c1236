namespace Evvovik.Api.Common.V2.MediaWorkspace
{
    /// <summary>
    /// <see cref="IWorkspaceRegistrar"/> offers registration of type(s) of workspace(s).
    /// </summary>
    public interface IWorkspaceRegistrar
    {
        /// <summary>
        /// Registers a new type of workspace.
        /// </summary>
        /// <param name="workspaceTypeConfiguration">The <see cref="WorkspaceTypeConfiguration"/>.</param>
        /// <returns>
        /// A shortcut to create instances of that new workspace type.
        /// </returns>
        /// <exception cref="PluginErrorException">
        /// The method was not called during evvovik startup (in live mode, in test
        /// environment, or registration was too late) or the passed
        /// <see cref="WorkspaceTypeConfiguration.WorkspaceType"/> is not unique.
        /// </exception>
        IWorkspaceCreationHandle RegisterWorkspaceType(WorkspaceTypeConfiguration workspaceTypeConfiguration);
    }
}
