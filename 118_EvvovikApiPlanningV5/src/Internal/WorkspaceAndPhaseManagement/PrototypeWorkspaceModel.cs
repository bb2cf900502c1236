/*
 * Describes a workspace type before any instance exists: it answers whether media can be added and
 * what adding it would cost in memory, and it lazily opens one live workspace. GetInstance
 * resolves a WrappingWorkspaceModel from a new child scope of the container and returns that same
 * object until it reports closing. The close callback then disposes the scope and clears both
 * fields, so the next GetInstance starts a fresh scope. Query services and the memory calculator
 * come from factories called on each check rather than being held.
 */
using IQueryServiceWithLegacyData = Evvovik.Api.Planning.V5.Runtime.QueryService.IQueryServiceWithLegacyData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;

using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Api.Planning.V5.Runtime.QueryService;

namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement
{
    internal class PrototypeWorkspaceModel : IMediaWorkspacePrototype, IWorkspaceScope
    {
        /// <summary>
        /// Parent container; each opened workspace gets its own child scope from it.
        /// </summary>
        private readonly IOwsContainer _container;
        private readonly WorkspaceConfiguration _workspaceConfiguration;
        private readonly Func<IQueryService> _queryServiceFactory;
        private readonly Func<MemCostCalculator> _calcAddMemCostHelperFactory;
        private readonly Func<IQueryServiceWithLegacyData> _queryServiceFactoryWithLegacyData;

        /// <summary>
        /// Scope that owns WorkspaceInstance; it is set together with the instance in GetInstance
        /// and cleared together with it on close.
        /// </summary>
        private IOwsContainer _currentScope;

        public event PropertyChangedEventHandler? PropertyChanged;
        private readonly string? logicalTypeName;
        private readonly string? logicalCategoryName;

        public PrototypeWorkspaceModel(IOwsContainer container, Func<IQueryService> queryServiceFactory,
            Func<MemCostCalculator> calcAddMemCostHelperFactory, Func<IQueryServiceWithLegacyData> queryServiceFactoryWithLegacyData,
            WorkspaceConfiguration workspaceConfiguration)
        {
            _container = container;
            _workspaceConfiguration = workspaceConfiguration;
            _queryServiceFactory = queryServiceFactory;
            _calcAddMemCostHelperFactory = calcAddMemCostHelperFactory;
            _queryServiceFactoryWithLegacyData = queryServiceFactoryWithLegacyData;
            logicalTypeName = workspaceConfiguration.LogicalTypeName;
            logicalCategoryName = workspaceConfiguration.LogicalCategoryName;
            MixinContainer = new MixinContainer(this);
        }

        public string? LogicalTypeName => logicalTypeName;

        public string? LogicalCategoryName => logicalCategoryName;

        public MixinContainer MixinContainer { get; }

        public bool IsWorkspaceInstanceOpen => WorkspaceInstance is not null;

        public WrappingWorkspaceModel? WorkspaceInstance { get; private set; }
        public WorkspaceConfiguration WorkspaceConfiguration => _workspaceConfiguration;

        /// <summary>
        /// Frame-based variant uses the legacy-data query service and passes along whatever source
        /// workspace TryGetSourceWorkspace yields, which the configuration then judges.
        /// </summary>
        public bool CanAdd(AddFramesContext addFramesContext) =>
            _workspaceConfiguration.CanAddMedia(_queryServiceFactoryWithLegacyData(), addFramesContext.Frames.ToMediaInfo(sourceWorkspace: addFramesContext.TryGetSourceWorkspace()));

        public bool CanAdd(IEnumerable<IMediaSummaryContainer> media) =>
            _workspaceConfiguration.CanAddMedia(_queryServiceFactory(), media.ToMediaInfo());

        /// <summary>
        /// Returns false for every guid.
        /// </summary>
        public bool DoesWorkspaceContainViewsetScan(Guid viewsetGuid) => false; // Not relevant for planning

        /// <summary>
        /// Media is copied to a list before the calculator sees it, so a lazy sequence is
        /// enumerated once here.
        /// </summary>
        public IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media) =>
            _calcAddMemCostHelperFactory().CalcMemCost(_workspaceConfiguration, media.ToList());

        public IMediaWorkspaceModelInternal GetInstance()
        {
            // Repeated calls share the open instance instead of creating a second scope.
            if (WorkspaceInstance is not null)
            {
                return WorkspaceInstance;
            }

            _currentScope = _container.BeginScope();
            WorkspaceInstance = _currentScope.Resolve<WrappingWorkspaceModel>();
            // Registering the callback is what lets the scope be released when this instance
            // closes.
            WorkspaceInstance.OnWorkspaceClosed = OnWorkspaceInstanceClosed;
            return WorkspaceInstance;
        }

        private void OnWorkspaceInstanceClosed(WrappingWorkspaceModel closedWorkspace)
        {
            // A close reported by any other instance throws before disposing anything, so the open
            // instance and its scope stay untouched.
            if (closedWorkspace != WorkspaceInstance)
            {
                throw new Exception("Inconsistency detected: ClosedWorkspace is not the WorkspaceInstance.");
            }

            if (_currentScope == null)
            {
                throw new Exception("Inconsistency detected: _currentScope is null.");
            }

            // The scope is disposed before the fields are cleared, so IsWorkspaceInstanceOpen
            // turns false only after its services are released.
            _currentScope.Dispose();
            WorkspaceInstance = null;
            _currentScope = null;
        }
    }
}
