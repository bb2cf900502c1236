using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V2.Internal.Media;
using Evvovik.Api.Common.V2.MediaWorkspace;

namespace Evvovik.Api.Common.V2.Internal.MediaWorkspace
{
    /// <summary>
    /// Keeps one prototype per workspace type that add-ons register. The prototypes reach the
    /// application's workspace catalog in <see cref="Configure"/>, after all add-ons are activated;
    /// types registered later go to the catalog at once.
    /// </summary>
    internal class WorkspaceRegistrar : IWorkspaceRegistrar
    {
        private readonly IMediaWorkspaceManager _mediaWorkspaceManager;
        private readonly MediaContainerFactory _mediaContainerFactory;
        private readonly Func<MediaWorkspaceBaseDIArgs> _workspaceArgs;
        private readonly ILayoutManager _layoutManager;
        private readonly IUIDispatcherContext _dispatcherContext;
        /// <summary>
        /// Keyed by configuration; GetPrototypeFor finds a prototype only through the configuration
        /// it was registered with.
        /// </summary>
        private readonly Dictionary<WorkspaceTypeConfiguration, PrototypeWorkspaceModel> _prototypes = new Dictionary<WorkspaceTypeConfiguration, PrototypeWorkspaceModel>();
        private readonly object _lock = new object();
        /// <summary>
        /// Set once by Configure, under _lock; from then on each new registration goes to the
        /// catalog directly.
        /// </summary>
        private bool _isConfigured;

        public WorkspaceRegistrar(IMediaWorkspaceManager mediaWorkspaceManager,
                                  MediaContainerFactory mediaContainerFactory,
                                  Func<MediaWorkspaceBaseDIArgs> workspaceArgs,
                                  ILayoutManager layoutManager,
                                  IUIDispatcherContext dispatcherContext)
        {
            _mediaWorkspaceManager = mediaWorkspaceManager;
            _mediaContainerFactory = mediaContainerFactory;
            _workspaceArgs = workspaceArgs;
            _layoutManager = layoutManager;
            _dispatcherContext = dispatcherContext;
        }

        public IWorkspaceCreationHandle RegisterWorkspaceType(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            if (workspaceTypeConfiguration == null) throw new ArgumentNullException(nameof(workspaceTypeConfiguration));

            PrototypeWorkspaceModel prototype;
            bool addToCatalog;
            lock (_lock)
            {
                // A duplicate logical type name is rejected even for a different configuration
                // object, and a rejected call leaves nothing registered.
                if (_prototypes.Values.Any(p => p.LogicalTypeName == workspaceTypeConfiguration.LogicalTypeName))
                {
                    throw new InvalidOperationException($"A workspace type named '{workspaceTypeConfiguration.LogicalTypeName}' is already registered.");
                }

                prototype = new PrototypeWorkspaceModel(CreateWorkspace, workspaceTypeConfiguration, _mediaContainerFactory);
                _prototypes.Add(workspaceTypeConfiguration, prototype);
                // Read under the same lock Configure sets it under, so each prototype reaches the
                // catalog exactly once: either here or in Configure's snapshot.
                addToCatalog = _isConfigured;
            }

            // The catalog is called outside the lock, so the manager's code never runs while _lock
            // is held.
            if (addToCatalog)
            {
                _mediaWorkspaceManager.RegisterPrototype(prototype);
            }

            return new WorkspaceCreationHandle(workspaceTypeConfiguration);
        }

        /// <summary>
        /// The prototype of a registered workspace type; throws for a configuration never registered here.
        /// </summary>
        public PrototypeWorkspaceModel GetPrototypeFor(WorkspaceTypeConfiguration workspaceTypeConfiguration)
        {
            lock (_lock)
            {
                if (workspaceTypeConfiguration == null || !_prototypes.TryGetValue(workspaceTypeConfiguration, out var prototype))
                {
                    throw new InvalidOperationException("The workspace type was not registered.");
                }

                return prototype;
            }
        }

        /// <summary>
        /// Puts the prototypes registered so far into the workspace catalog; runs once.
        /// </summary>
        public void Configure()
        {
            List<PrototypeWorkspaceModel> prototypes;
            lock (_lock)
            {
                if (_isConfigured)
                {
                    return;
                }

                _isConfigured = true;
                // Snapshot taken under the lock; types registered after this point see
                // _isConfigured true and add themselves.
                prototypes = _prototypes.Values.ToList();
            }

            foreach (var prototype in prototypes)
            {
                _mediaWorkspaceManager.RegisterPrototype(prototype);
            }
        }

        /// <summary>
        /// Each call builds a new workspace with fresh args from the factory.
        /// </summary>
        private WrappingWorkspaceModel CreateWorkspace(WorkspaceTypeConfiguration configuration)
        {
            return new WrappingWorkspaceModel(_workspaceArgs(), _layoutManager, _dispatcherContext, _mediaContainerFactory, configuration);
        }
    }
}
