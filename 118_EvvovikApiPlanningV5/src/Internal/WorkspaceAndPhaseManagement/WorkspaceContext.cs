/*
 * Bundles the services that workspace code needs behind IWorkspaceContext. The constructor stores
 * each injected service, and each is exposed as a read-only property. The workspace host is the
 * exception. A host given through InjectWorkspaceHost takes priority. Until one is given, each
 * read of WorkspaceHostStub calls the factory again.
 */
using System;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.Other;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Api.Planning.V5.Runtime.Workspace;
using Evvovik.Api.Planning.V5.Runtime.Settings;

namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement
{
    internal class WorkspaceContext : IWorkspaceContext
    {
        /// <summary>
        /// The factory is called on every WorkspaceHostStub read until a host is injected, so it is
        /// not a cached value.
        /// </summary>
        private readonly Func<IWorkspaceHostStub> _workspaceHostStub;

        public WorkspaceContext(
            IMediaAttacher mediaAttacher,
            IQueryServiceWithLegacyData queryService,
            IPhaseBarLayoutHelper phaseBarLayoutHelper,
            IStorageService storageService,
            IVolumeInfoSyncService volumeInfoSyncService,
            ISettingsService settingsService,
            IMediaFactory mediaFactory,
            Func<IWorkspaceHostStub> workspaceHostStub,
            IUserInputController userInputController,
            INavigationController navigationController)
        {
            _workspaceHostStub = workspaceHostStub;
            StorageService = storageService;
            MediaFactory = mediaFactory;
            UserInputController = userInputController;
            NavigationController = navigationController;
            PhaseBarLayoutHelper = phaseBarLayoutHelper;
            MediaAttacher = mediaAttacher;
            QueryService = queryService;
            VolumeInfoSyncService = volumeInfoSyncService;
            SettingsService = settingsService;
        }

        public IMediaAttacher MediaAttacher { get; }
        /// <summary>
        /// The constructor receives an IQueryServiceWithLegacyData, but this property exposes it
        /// only as IQueryService.
        /// </summary>
        public IQueryService QueryService { get; }
        public IPhaseBarLayoutHelper PhaseBarLayoutHelper { get; }
        public IMediaFactory MediaFactory { get; }
        public IStorageService StorageService { get; }
        public IVolumeInfoSyncService VolumeInfoSyncService { get; }
        public ISettingsService SettingsService { get; }
        public IUserInputController UserInputController { get; }
        public INavigationController NavigationController { get; }
        /// <summary>
        /// Stays null until InjectWorkspaceHost is called. Calling it again replaces the earlier
        /// host, and passing null brings back the factory fallback.
        /// </summary>
        private IWorkspaceHostStub _injectedWorkspaceHost;

        /// <summary>
        /// The workspace being built gives itself as host, before its views are built.
        /// </summary>
        internal void InjectWorkspaceHost(IWorkspaceHostStub workspaceHost) => _injectedWorkspaceHost = workspaceHost;

        /// <summary>
        /// Before injection, two reads call the factory twice. After InjectWorkspaceHost(h), every
        /// read returns h and the factory is not called.
        /// </summary>
        public IWorkspaceHostStub WorkspaceHostStub => _injectedWorkspaceHost ?? _workspaceHostStub();
    }
}
