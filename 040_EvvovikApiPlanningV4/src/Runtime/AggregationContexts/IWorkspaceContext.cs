using Evvovik.Api.Planning.V4.Runtime.Media;
using Evvovik.Api.Planning.V4.Runtime.Other;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Api.Planning.V4.Runtime.Settings;
using Evvovik.Api.Planning.V4.Runtime.Workspace;

namespace Evvovik.Api.Planning.V4.Runtime.AggregationContexts
{
    /// <summary>
    /// The services an extension's workspace works with, handed to the callbacks of its workspace configuration.
    /// </summary>
    public interface IWorkspaceContext
    {
        /// <summary>
        /// Only getters: callbacks reach the services through this context but cannot replace them.
        /// </summary>
        IMediaAttacher MediaAttacher { get; }

        IQueryService QueryService { get; }

        IPhaseBarLayoutHelper PhaseBarLayoutHelper { get; }

        IMediaFactory MediaFactory { get; }

        IStorageService StorageService { get; }

        IVolumeInfoSyncService VolumeInfoSyncService { get; }

        ISettingsService SettingsService { get; }

        IUserInputController UserInputController { get; }

        INavigationController NavigationController { get; }

        IWorkspaceHostStub WorkspaceHostStub { get; }
    }
}
