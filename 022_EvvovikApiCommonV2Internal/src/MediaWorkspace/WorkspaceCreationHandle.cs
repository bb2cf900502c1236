/*
 * Carries a workspace type configuration to WorkspaceFactory, which accepts only handles of this
 * type and looks up the prototype by this configuration.
 */
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
	internal class WorkspaceCreationHandle : IWorkspaceCreationHandle
	{
		public WorkspaceCreationHandle(WorkspaceTypeConfiguration workspaceTypeConfiguration)
		{
			WorkspaceTypeConfiguration = workspaceTypeConfiguration;
		}

		public WorkspaceTypeConfiguration WorkspaceTypeConfiguration { get; }
	}
}
