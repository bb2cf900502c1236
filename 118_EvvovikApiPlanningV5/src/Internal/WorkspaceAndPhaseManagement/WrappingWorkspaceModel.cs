/*
 * Adapts an extension-supplied WorkspaceConfiguration to the host's media workspace model, so the
 * configuration's callbacks and view factories act as a normal workspace. The constructor builds
 * the extension's views on the UI thread and subscribes to layout-change and lock events. Adding
 * media passes through a memory check and then to the configuration, while in this class
 * MediaInternal grows only when the lock controller reports acquired locks for this workspace and
 * shrinks only when it reports released ones. Layout changes switch the workspace between active
 * and inactive, which shows or hides the toolbox and notifies the configuration. Closing undoes
 * the subscriptions, releases the locks and fires OnWorkspaceClosed; persistence round-trips the
 * extension's bytes through a Base64-mapped DTO.
 */
using IQueryServiceWithLegacyData = Evvovik.Api.Planning.V5.Runtime.QueryService.IQueryServiceWithLegacyData;
using IMediaFactory = Evvovik.Api.Planning.V5.Runtime.Media.IMediaFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Progress;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Shell.Contracts;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Api.Planning.V5.Internal.MediaManagement;
using Evvovik.Api.Planning.V5.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V5.Runtime.QueryService;
using Evvovik.Api.Planning.V5.Runtime.Workspace;
using Evvovik.Api.Planning.V5.Configuration;
using Evvovik.Api.Planning.V5.Runtime.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Planning.V5.Internal.WorkspaceAndPhaseManagement
{
    /// <summary>
    /// Hosts media but exposes no frames of its own, so frame removal and instance creation throw
    /// NotSupportedException.
    /// </summary>
    internal class WrappingWorkspaceModel : MediaWorkspaceBase, IWorkspaceHostStub, IExportableMediaWorkspace
    {
        /// <summary>
        /// Shared across all instances and used only to number log output.
        /// </summary>
        private static int _globalInstanceCount = 0;

        private readonly ILayoutManager _layoutManager               = null;
        private readonly IWorkspaceContext _workspaceContext         = null;
        private readonly WorkspaceConfiguration _workspaceConfiguration = null;
        private readonly Func<MemCostCalculator> _calcAddMemCostHelperFactory = null;
        private readonly IPatientClosable _patientClosable           = null;
        private readonly Lazy<LayoutableView> _lazyView              = null;
        private readonly Lazy<LayoutableView> _lazyToolboxView       = null;
        private readonly Func<IQueryService> _queryServiceFactory    = null;
        private readonly Func<IQueryServiceWithLegacyData> _queryServiceFactoryWithLegacyData = null;
        private readonly IMediaFactory _mediaFactory                 = null;
        private readonly IWorkflowManager _workflowManager           = null;
        private readonly IMediaSessionManager _mediaSessionManager   = null;
        private readonly LayoutEvents.WorkspaceChangedEvent _workspaceChangedEvent = null;
        private readonly ILogger _logger                             = null;
        /// <summary>
        /// This instance's number from the shared counter, e.g. the third workspace constructed
        /// logs as "Instance 3".
        /// </summary>
        private readonly int _instanceCount                          = 0;
        private readonly LockController _lockController              = null;
        private readonly MediaFetcher _mediaFetcher                  = null;
        private readonly UIElement _workspaceView                    = null;
        private readonly UIElement _toolbarView                      = null;

        /// <summary>
        /// Holds the extension's saved bytes only between OnBeforeToDto and OnAfterToDto, or after
        /// the mapper restores it for OnAfterRestore.
        /// </summary>
        private WorkspacePersistenceDto _workspacePersistenceDto     = null;
        /// <summary>
        /// True while this workspace's view is the active layout view; it keeps WorkspaceActivated
        /// and WorkspaceDeactivated strictly paired.
        /// </summary>
        private bool _isActive                                       = false;
        /// <summary>
        /// Once set, OnWorkspaceChanged ignores further events and only logs a warning.
        /// </summary>
        private bool _isClosed                                       = false;
        /// <summary>
        /// True only while DoAdd runs a delegate; Close refuses to run while it is set.
        /// </summary>
        private bool _isAddingMedia                                  = false;

        /// <summary>
        /// The views are built on the UI thread after InjectWorkspaceHost, so the view factories already see this
        /// host; the toolbox factory gets the workspace view, so the workspace view is built first.
        /// </summary>
        public WrappingWorkspaceModel(Func<IQueryService> queryServiceFactory, Func<IQueryServiceWithLegacyData> queryServiceFactoryWithLegacyData, IMediaFactory mediaFactory, IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager, ILayoutManager layoutManager, LayoutEvents.WorkspaceChangedEvent workspaceChangedEvent, IUIDispatcherContext uiDispatcherContext, IWorkspaceContext workspaceContext, WorkspaceConfiguration workspaceConfiguration, ILogger logger, Func<MemCostCalculator> calcAddMemCostHelperFactory, IPatientClosable patientClosable, LockController lockController, MediaFetcher mediaFetcher, IHelpManager helpManager)
        {
            _layoutManager = layoutManager;
            _workspaceContext = workspaceContext;
            _workspaceConfiguration = workspaceConfiguration;
            _calcAddMemCostHelperFactory = calcAddMemCostHelperFactory;
            _patientClosable = patientClosable;
            _lazyView = new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingWorkspaceView, WrappingWorkspaceViewModel, WrappingWorkspaceModel>(ContextCategory.Workspace, this));
            // Stays null when no toolbox is configured; TryActivateToolbox and
            // TryDeactivateToolbox check for that null.
            _lazyToolboxView = _workspaceConfiguration.ToolboxConfiguration == null ? null : new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingToolboxView, WrappingToolboxViewModel, WrappingWorkspaceModel>(ContextCategory.Toolbar, this));
            _queryServiceFactory = queryServiceFactory;
            _queryServiceFactoryWithLegacyData = queryServiceFactoryWithLegacyData;
            _mediaFactory = mediaFactory;
            _workflowManager = workflowManager;
            _mediaSessionManager = mediaSessionManager;
            _workspaceChangedEvent = workspaceChangedEvent;
            _logger = logger;
            _lockController = lockController;
            _mediaFetcher = mediaFetcher;
            LogicalTypeName = _workspaceConfiguration.LogicalTypeName;
            // Falls back to the type name when no category name is configured.
            LogicalCategoryName = _workspaceConfiguration.LogicalCategoryName ?? _workspaceConfiguration.LogicalTypeName;
            Title = _workspaceConfiguration.Title;
            // Interlocked keeps the numbers distinct when workspaces are constructed on several
            // threads at once.
            _instanceCount = System.Threading.Interlocked.Increment(ref _globalInstanceCount);
            InjectWorkspaceHost(this);
            UIElement workspaceView = null;
            uiDispatcherContext.Invoke(() => workspaceView = _workspaceConfiguration.ViewFactory(workspaceContext));
            _workspaceView = workspaceView;
            UIElement toolbarView = null;
            // With no toolbox configuration the null-conditional call leaves the toolbar view
            // null, which matches the null _lazyToolboxView.
            uiDispatcherContext.Invoke(() => toolbarView = _workspaceConfiguration.ToolboxConfiguration?.ViewFactory(_workspaceView));
            _toolbarView = toolbarView;
            var showContextHelp = _workspaceConfiguration.ShowContextHelp;
            if (showContextHelp != null)
            {
                // The workspace's help is offered as context help under its type name.
                helpManager.RegisterContextHelpItem(LogicalTypeName, new HelpItem(showContextHelp(_workspaceContext, _workspaceView).HelpFileName, Title));
            }

            // These subscriptions and the stakeholder registration below are undone in OnClosing.
            _workspaceChangedEvent.Subscribe(OnWorkspaceChanged);
            _lockController.LocksAcquired += OnLocksAcquired;
            _lockController.LocksReleased += OnLocksReleased;
            _logger.DebugFormat("Instance {0}: Subscribed to OnWorkspaceChanged", _instanceCount);
            _patientClosable.AttachPatientClosingStakeholder(this);
        }

        public Action<WrappingWorkspaceModel> OnWorkspaceClosed { get; set; } = null;

        public IEnumerable<IMediaFrameModel> ExportableMediaFrames
        {
            get
            {
                // Only volume models are exported, each wrapped in a DummyGenXFrame; ToList gives
                // a snapshot that later changes to MediaInternal do not affect.
                return MediaInternal.OfType<IVolumeModel>().Select(volumeModel => new DummyGenXFrame(volumeModel)).ToList();
            }
        }

        public override void Show()
        {
            // The first access creates the layoutable view; each Show puts the extension's view
            // inside it and registers it with the layout manager.
            LayoutableView layoutableView = _lazyView.Value;
            ((WrappingWorkspaceView) layoutableView.View).Content = _workspaceView;

            _layoutManager.RegisterView(layoutableView);
        }

        public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
        {
            // A fresh query service is taken from the factory for each check.
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactory(), media.ToMediaInfo());
        }

        public override bool CanAdd(AddFramesContext addFramesContext)
        {
            // Frame-based adds use the legacy-data query service and pass along the source
            // workspace, if any.
            return _workspaceConfiguration.CanAddMedia(_queryServiceFactoryWithLegacyData(), addFramesContext.Frames.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
        }

        public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
        {
            // DoAdd sets _isAddingMedia for the whole delegate, including the memory check.
            DoAdd(() =>
            {
                var mediaList = media.ToList();
                if (!IsEnoughMemoryAvailableToOpenMedia(mediaList))
                {
                    // The message lists every requested medium by its string form.
                    throw new OwsInsufficientMemoryException(
                        $"Not enough memory available to add media to the workspace ({LogicalTypeName}): " +
                        $"{string.Join(", ", mediaList)}");
                }

                // The configuration decides what to load; this workspace reports no frames back,
                // so the out parameter is always empty.
                _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, mediaList.ToMediaInfo());
            });

            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
        {
            DoAdd(() =>
            {
                var frameList = addFramesContext.Frames;
                // Each frame is reduced to its media root for the memory check, while the
                // configuration still receives the frames themselves.
                var frameMediaList = frameList.Select(mediaFrameModel => (IMediaBaseModel) mediaFrameModel.MediaRoot).ToList();
                if (!IsEnoughMemoryAvailableToOpenMedia(frameMediaList))
                {
                    throw new OwsInsufficientMemoryException(
                        $"Not enough memory available to add media to the workspace ({LogicalTypeName}): " +
                        $"{string.Join(", ", frameMediaList)}");
                }

                _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, frameList.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
            });

            frames = Enumerable.Empty<IMediaFrameModel>();
        }

        public override void Remove(IEnumerable<IMediaFrameModel> frames)
        {
            throw new NotSupportedException("WrappingWorkspace does not support frames.");
        }

        public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
        {
            // A new calculator from the factory computes the cost from the configuration and the
            // media list.
            return _calcAddMemCostHelperFactory().CalcMemCost(_workspaceConfiguration, media.ToList());
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            throw new NotSupportedException("The wrapping workspace does not support creation of instances.");
        }

        public override IEnumerable<QueryObjection> CanCloseQuery()
        {
            // A refusal becomes a single objection carrying the configuration's localized message;
            // an allowed close yields no objections.
            var outcome = _workspaceConfiguration.CanCloseWorkspace(_workspaceContext, _workspaceView);
            if (!outcome.IsAllowedToClose)
            {
                return new QueryObjection(outcome.GetLocalizedObjectionMessage()).AsEnumerable();
            }

            return Enumerable.Empty<QueryObjection>();
        }

        public override void OnClosing()
        {
            _logger.DebugFormat("Instance {0}: OnClosing() ", _instanceCount);

            // Set first, so any workspace-changed event that arrives after this point returns
            // early.
            _isClosed = true;

            base.OnClosing();

            // The view is unregistered only if it was ever created, so closing never builds a view
            // just to remove it.
            if (_lazyView.IsValueCreated)
            {
                _layoutManager.TryUnregisterView(_lazyView.Value);
            }

            TryDeactivateToolbox();

            _workspaceChangedEvent.Unsubscribe(OnWorkspaceChanged);

            _patientClosable.DetachPatientClosingStakeholder(this);

            _lockController.LocksAcquired -= OnLocksAcquired;
            _lockController.LocksReleased -= OnLocksReleased;


            _logger.DebugFormat("Instance {0}: Unsubscribed from OnWorkspaceChanged", _instanceCount);

            // The extension gets a final WorkspaceDeactivated only if it last saw
            // WorkspaceActivated.
            if (_isActive)
            {
                _isActive = false;
                _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
            }

            // A snapshot of the media, taken after the lock handlers are detached, so releasing
            // the locks does not change this list through OnLocksReleased.
            var media = MediaInternal.ToList();
            var mediaGuids = media.Select(medium => medium.Guid).Distinct();
            // For a medium A with child B, mediaGuids holds A and this set holds A and B; Distinct
            // drops repeats.
            var mediaAndDescendantGuids = media.SelectMany(MediaBaseModelExtensions.MeAndDescendants).Select(medium => medium.Guid).Distinct();

            _workspaceConfiguration.WorkspaceClosed(_workspaceContext, _workspaceView);

            // The workspace's own Guid identifies the holder whose locks are released.
            _lockController.ReleaseLocks(Guid, mediaGuids, mediaAndDescendantGuids);

            // The owner's callback runs last, after the extension and the lock controller are
            // done.
            OnWorkspaceClosed?.Invoke(this);
        }

        public void Close()
        {
            _logger.DebugFormat("Instance {0}: Close()", _instanceCount);

            // Closing during an add is rejected with an exception rather than interrupting the
            // add.
            if (_isAddingMedia)
            {
                throw new OwsDiscardAddMediaException("PlanningApi: Close() on Workspace was called while adding media.");
            }

            IMediaSessionModel msm = _mediaSessionManager.CurrentMediaSession;
            // With no current media session there is nothing to remove from, so Close does
            // nothing.
            if (msm == null)
            {
                return;
            }

            msm.Remove(this);

            // Asks WPF to re-evaluate command CanExecute states now that the session has changed.
            CommandManager.InvalidateRequerySuggested();

            // The examination step is preferred; patient selection is tried only if examination is
            // not possible.
            if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
            }
            else if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
            {
                _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
            }

            // The home step, if present, is told to recheck whether it can run.
            var homeWfs = _workflowManager.TryRetrieveWorkflowStep<HomeWorkflowStep>();
            homeWfs?.RaiseCanPerformChanged();
        }

        public UIElement TryGetWorkspaceView()
        {
            return _workspaceView;
        }

        public override bool ShouldBePersisted()
        {
            // Without a persistence configuration the workspace is never saved.
            if(_workspaceConfiguration.SessionPersistenceConfiguration == null)
            {
                return false;
            }

            return _workspaceConfiguration.SessionPersistenceConfiguration.ShouldBeSaved(_workspaceContext, _workspaceView);
        }

        /// <summary>
        /// Registers the mapper definitions, currently version 1 of both maps.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        protected override void OnBeforeToDto()
        {
            if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
            {
                return;
            }

            // The extension serializes its own state for the current context and view.
            var data = _workspaceConfiguration.SessionPersistenceConfiguration.SaveWorkspace(_workspaceContext, _workspaceView);

            if (data is null)
            {
                // Null is rejected; an extension with nothing to save must return an empty byte
                // array.
                throw new Exception("The persisted workspace must not be null. Pass an empty byte array instead.");
            }

            _workspacePersistenceDto = new WorkspacePersistenceDto(data);
        }

        protected override void OnAfterToDto()
        {
            // Cleared so the saved bytes are not kept after serialization.
            _workspacePersistenceDto = null;
        }

        protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> frames)
        {
            // There are no frames to restore, so restoration always reports success with no
            // issues.
            return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
        }

        private void OnAfterRestore()
        {
            var persistenceConfiguration = _workspaceConfiguration.SessionPersistenceConfiguration;
            if (persistenceConfiguration is null)
            {
                return;
            }

            // Hands the bytes restored into _workspacePersistenceDto back to the extension.
            persistenceConfiguration.RestoreWorkspace(_workspaceContext, _workspaceView, _workspacePersistenceDto.Data);
        }

        private static void DefineMapV1()
        {
            MetaDataMapper
            .DefineMap<WorkspacePersistenceDto>(1, "Evvovik.Api.Planning.WorkspacePersistenceDto", false)
            .ActionTo((m, i) =>
            {
                // The bytes are stored as a Base64 string under the key "Data" and decoded when
                // read back.
                i.Data = Convert.FromBase64String(m.GetValue<string>("Data", null));
            })
            .ActionFrom((i, m) =>
            {
                m.SetValue("Data", "Evvovik.Api.Planning.WorkspacePersistenceDto", 1, Convert.ToBase64String(i.Data));
            });

            MetaDataMapper
            .DefineMap<WrappingWorkspaceModel>(1, "Evvovik.Api.Planning.WrappingWorkspaceModel", false)
            .Prop<WorkspacePersistenceDto, WorkspacePersistenceDto>(i => i._workspacePersistenceDto)
            .ActionTo((m, i) =>
            {
                // Runs when the mapper fills an instance, passing the restored data to the
                // extension.
                i.OnAfterRestore();
            });
        }

        /// <summary>
        /// Makes this workspace the host that the workspace context hands to the extension's views.
        /// </summary>
        private void InjectWorkspaceHost(IWorkspaceHostStub workspaceHost)
        {
            (_workspaceContext as WorkspaceContext)?.InjectWorkspaceHost(workspaceHost);
        }

        /// <summary>
        /// The finally block clears the flag even when the add throws, e.g. on insufficient memory.
        /// </summary>
        private void DoAdd(Action add)
        {
            try
            {
                _isAddingMedia = true;
                add();
            }
            finally
            {
                _isAddingMedia = false;
            }
        }

        private void OnWorkspaceChanged(LayoutableView view)
        {
            // Events that arrive after closing must not reactivate the toolbox or call the
            // extension.
            if(_isClosed)
            {
                _logger.WarnFormat("Instance {0}: OnWorkspaceChanged() was called, but the workspace is already closed", _instanceCount);
                return;
            }

            _logger.DebugFormat("Instance {0}: OnWorkspaceChanged()", _instanceCount);

            // The event names this workspace's own view, so the workspace becomes active.
            if (_lazyView.IsValueCreated && view == _lazyView.Value)
            {
                // A repeated event for the already active view changes nothing.
                if (_isActive)
                {
                    return;
                }

                _isActive = true;

                _logger.DebugFormat("Instance {0}: OnWorkspaceChanged() -> PerformWfStep", _instanceCount);

                TryActivateToolbox();

                _workspaceConfiguration.WorkspaceActivated(_workspaceContext, _workspaceView);

                // Activating the workspace also moves the workflow to the plan-and-treat step.
                _workflowManager.PerformWorkflowStep<PlanAndTreatWorkflowStep>();
            }
            else
            {
                // Another view became active; only an active workspace needs to deactivate.
                if (!_isActive)
                {
                    return;
                }

                _isActive = false;

                TryDeactivateToolbox();

                _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
            }
        }

        private void TryActivateToolbox()
        {
            if (_lazyToolboxView == null)
            {
                return;
            }

            var toolboxLayoutableView = _lazyToolboxView.Value;
            var toolboxView = (WrappingToolboxView) toolboxLayoutableView.View;
            // The content and title are set only on the first activation; later activations reuse
            // them.
            if (toolboxView.Content == null)
            {
                toolboxView.Content = _toolbarView;
                toolboxView.SetTitle(_workspaceConfiguration.ToolboxConfiguration.Title);
            }

            // Registered on each activation and unregistered again by TryDeactivateToolbox.
            _layoutManager.RegisterView(toolboxLayoutableView);
        }

        private void TryDeactivateToolbox()
        {
            if (_lazyToolboxView != null)
            {
                if (_lazyToolboxView.IsValueCreated)
                {
                    _layoutManager.TryUnregisterView(_lazyToolboxView.Value);
                }
            }
        }

        private void OnLocksAcquired(object sender, LockEventArgs e)
        {
            // Events from any other lock controller are ignored.
            if (_lockController != sender)
            {
                return;
            }

            // Only events started by this workspace, or with Guid.Empty as initiator, are handled
            // here.
            if (e.Initiator != Guid && e.Initiator != Guid.Empty)
            {
                return;
            }

            if (e.LockEventType != LockEventType.Acquire)
            {
                return;
            }

            // Fetches the media for the initiator-relevant Guids and appends them to this
            // workspace's media.
            MediaInternal.AddRange(_mediaFetcher.FetchMedia(e.InitiatorRelevantGuids));
        }

        private void OnLocksReleased(object sender, LockEventArgs e)
        {
            if (_lockController != sender)
            {
                return;
            }

            if (e.Initiator != Guid && e.Initiator != Guid.Empty)
            {
                return;
            }

            if (e.LockEventType != LockEventType.Release)
            {
                return;
            }

            // ToList copies the matches first so MediaInternal is not changed while it is being
            // enumerated; only top-level media whose Guid is listed are removed.
            foreach (var medium in MediaInternal.Where(medium => e.Guids.Contains(medium.Guid)).ToList())
            {
                MediaInternal.Remove(medium);
            }
        }
    }
}
