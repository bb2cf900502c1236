/*
 * Hosts a workspace defined by a WorkspaceConfiguration inside the shell's media session, passing
 * each lifecycle event on to that configuration's callbacks. The constructor builds the
 * configuration's views on the UI thread, registers context help, subscribes to workspace-change
 * events and attaches to patient closing; OnClosing undoes these. Adding media checks memory and
 * then hands the media to the configuration, while frames are never produced. Activation is
 * tracked in _isActive: OnWorkspaceChanged switches the toolbox and the activated and deactivated
 * callbacks. Persistence captures the configuration's bytes in _workspacePersistenceDto around
 * serialization, stores them as Base64 through the mapper, and hands them back after restore.
 */
using VelnoLin.Business.MediaManagement.Contracts.Exceptions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Extensions;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Api.Planning.V4.Configuration;
using Evvovik.Api.Planning.V4.Internal.Framework;
using Evvovik.Api.Planning.V4.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V4.Runtime.Media;
using Evvovik.Api.Planning.V4.Runtime.QueryService;
using Evvovik.Api.Planning.V4.Runtime.Workspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using System;
using IQueryServiceWithLegacyData = Evvovik.Api.Planning.V4.Runtime.QueryService.IQueryServiceWithLegacyData;
using IMediaFactory = Evvovik.Api.Planning.V4.Runtime.Media.IMediaFactory;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Api.Planning.V4.Internal.WorkspaceAndPhaseManagement
{
  internal class WrappingWorkspaceModel : MediaWorkspaceBase, IMediaWorkspacePrototype, IWorkspaceHostStub, IExportableMediaWorkspace
  {
    /// <summary>
    /// Runs DefineMapV1 so the metadata mapper knows how to store and restore this type and its
    /// persistence DTO.
    /// </summary>
    [MapperInitialization]
    private static void InitializeMapper()
    {
      DefineMapV1();
    }

    public WrappingWorkspaceModel(Func<IQueryService> queryServiceFactory, Func<IQueryServiceWithLegacyData> queryServiceFactoryWithLegacyData, IMediaFactory mediaFactory, IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager, ILayoutManager layoutManager, LayoutEvents.WorkspaceChangedEvent workspaceChangedEvent, IUIDispatcherContext uiDispatcherContext, IWorkspaceContext workspaceContext, WorkspaceConfiguration workspaceConfiguration, ILogger logger, Func<MemCostCalculator> calcAddMemCostHelperFactory, IPatientClosable patientClosable, IHelpManager helpManager)
    {
      _layoutManager = layoutManager;
      _uiDispatcherContext = uiDispatcherContext;
      _workspaceContext = workspaceContext;
      _workspaceConfiguration = workspaceConfiguration;
      _calcAddMemCostHelperFactory = calcAddMemCostHelperFactory;
      _patientClosable = patientClosable;
      // The layout view is created lazily on first use, so OnClosing and OnWorkspaceChanged check
      // IsValueCreated before touching it, to avoid creating it.
      _lazyView = new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingWorkspaceView, WrappingWorkspaceViewModel, WrappingWorkspaceModel>(ContextCategory.Workspace, this));
      // Stays null when the configuration has no toolbox; TryActivateToolbox and
      // TryDeactivateToolbox return early in that case.
      _lazyToolboxView = _workspaceConfiguration.ToolboxConfiguration == null ? null : new Lazy<LayoutableView>(() => _layoutManager.CreateLayoutableView<WrappingToolboxView, WrappingToolboxViewModel, WrappingWorkspaceModel>(ContextCategory.Toolbar, this));
      _queryServiceFactory = queryServiceFactory;
      _queryServiceFactoryWithLegacyData = queryServiceFactoryWithLegacyData;
      _mediaFactory = mediaFactory;
      _workflowManager = workflowManager;
      _mediaSessionManager = mediaSessionManager;
      _workspaceChangedEvent = workspaceChangedEvent;
      _logger = logger;
      LogicalTypeName = _workspaceConfiguration.LogicalTypeName;
      // The category falls back to the type name when no category is configured.
      LogicalCategoryName = _workspaceConfiguration.LogicalCategoryName ?? _workspaceConfiguration.LogicalTypeName;
      Title = _workspaceConfiguration.Title;
      // Gives each instance a distinct number for log lines, even when constructed on different
      // threads: the first instance logs as 1, the next as 2.
      _instanceCount = System.Threading.Interlocked.Increment(ref _globalInstanceCount);
      // The host is injected before the view factory runs, so the context handed to ViewFactory
      // already carries it.
      InjectWorkspaceHost(this);
      System.Windows.UIElement workspaceView = null;
      // A local captures the result because a readonly field can't be assigned inside a lambda;
      // the next line reads it, so this relies on Invoke running the delegate before it returns.
      _uiDispatcherContext.Invoke(() => workspaceView = _workspaceConfiguration.ViewFactory(workspaceContext));
      _workspaceView = workspaceView;
      System.Windows.UIElement toolbarView = null;
      // The toolbox factory receives the finished workspace view, so it must run after it; with no
      // toolbox configured the result stays null.
      _uiDispatcherContext.Invoke(() => toolbarView = _workspaceConfiguration.ToolboxConfiguration?.ViewFactory(_workspaceView));
      _toolbarView = toolbarView;
      var showContextHelp = _workspaceConfiguration.ShowContextHelp;
      if (showContextHelp != null)
      {
        // The workspace's help is offered as context help under its type name.
        helpManager.RegisterContextHelpItem(LogicalTypeName, new HelpItem(showContextHelp(_workspaceContext, _workspaceView).HelpFileName, Title));
      }
      // Unsubscribed in OnClosing; the _isClosed check in OnWorkspaceChanged covers events that
      // arrive after closing.
      _workspaceChangedEvent.Subscribe(OnWorkspaceChanged);
      _logger.DebugFormat("Instance {0}: Subscribed to OnWorkspaceChanged", (object) _instanceCount);
      _patientClosable.AttachPatientClosingStakeholder(this);
    }

    public Action<WrappingWorkspaceModel> OnWorkspaceClosed { get; set; }

    public override void Show()
    {
      // The first Show creates the layout view; later calls reuse it, putting the same extension
      // view in as its content and registering it again.
      var workspaceView = _lazyView.Value;
      ((WrappingWorkspaceView) workspaceView.View).Content = _workspaceView;
      _layoutManager.RegisterView(workspaceView);
    }

    public override bool CanAdd(IEnumerable<IMediaSummaryContainer> media)
    {
      return _workspaceConfiguration.CanAddMedia(_queryServiceFactory(), media.ToMediaInfo());
    }

    public override bool CanAdd(AddFramesContext addFramesContext)
    {
      // Unlike the summary overload, this one uses the legacy-data query service and passes on the
      // source workspace, if one is found.
      return _workspaceConfiguration.CanAddMedia(_queryServiceFactoryWithLegacyData(), addFramesContext.Frames.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
    }

    public override void Add(IEnumerable<IMediaSummaryContainer> media, out IEnumerable<IMediaFrameModel> frames)
    {
      DoAdd(() =>
      {
        var mediaList = media.ToList();
        // The memory check runs before the configuration sees the media, so a failure throws
        // without adding anything.
        if (!IsEnoughMemoryAvailableToOpenMedia(mediaList))
        {
          throw new OwsInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join<IMediaSummaryContainer>(", ", mediaList));
        }
        _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, mediaList.ToMediaInfo());
      }
      );
      // The extension draws the media itself, so callers always get an empty frame list.
      frames = Enumerable.Empty<IMediaFrameModel>();
    }

    public override void Add(AddFramesContext addFramesContext, out IEnumerable<IMediaFrameModel> frames)
    {
      DoAdd(() =>
      {
        var framesToAdd = addFramesContext.Frames;
        var mediaBaseModels = framesToAdd.Select(mediaFrameModel => mediaFrameModel.MediaRoot).ToList();
        if (!IsEnoughMemoryAvailableToOpenMedia(mediaBaseModels))
        {
          throw new OwsInsufficientMemoryException("Not enough memory available to add media to the workspace (" + LogicalTypeName + "): " + string.Join<IMediaBaseModel>(", ", mediaBaseModels));
        }
        _workspaceConfiguration.AddMedia(_mediaFactory, _workspaceView, framesToAdd.ToMediaInfo(addFramesContext.TryGetSourceWorkspace()));
      }
      );
      frames = Enumerable.Empty<IMediaFrameModel>();
    }

    /// <summary>
    /// Marks the add in progress so Close refuses to run meanwhile; the finally block clears the
    /// flag even when the add throws, such as on insufficient memory.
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

    public override void Remove(IEnumerable<IMediaFrameModel> frames)
    {
      // Add never hands out frames, so there is nothing to remove and every call throws.
      throw new Exception("WrappingWorkspace does not support frames.");
    }

    public override IEnumerable<MemCostToken> CalcAddMemCost(IEnumerable<IMediaSummaryContainer> media)
    {
      // A fresh calculator is made for each call and costs the media against this configuration.
      return _calcAddMemCostHelperFactory().CalcMemCost(_workspaceConfiguration, media.ToList());
    }

    public IMediaWorkspaceModelInternal GetInstance()
    {
      throw new Exception("The wrapping workspace cannot create instances.");
    }

    public override IEnumerable<QueryObjection> CanCloseQuery()
    {
      var workspaceCloseResult = _workspaceConfiguration.CanCloseWorkspace(_workspaceContext, _workspaceView);
      // A refusal becomes exactly one objection carrying the configuration's localized message;
      // when closing is allowed, the sequence is empty.
      return !workspaceCloseResult.IsAllowedToClose ? new QueryObjection(workspaceCloseResult.GetLocalizedObjectionMessage()).AsEnumerable() : Enumerable.Empty<QueryObjection>();
    }

    public override void OnClosing()
    {
      _logger.DebugFormat("Instance {0}: OnClosing() ", _instanceCount);
      // Set first so that workspace-change events arriving during or after closing are only
      // logged.
      _isClosed = true;
      base.OnClosing();
      // Unregister only a view that exists; reading Value would otherwise create one just to
      // remove it.
      if (_lazyView.IsValueCreated)
      {
        _layoutManager.TryUnregisterView(_lazyView.Value);
      }
      TryDeactivateToolbox();
      _patientClosable.DetachPatientClosingStakeholder(this);
      _workspaceChangedEvent.Unsubscribe(OnWorkspaceChanged);
      _logger.DebugFormat("Instance {0}: Unsubscribed from OnWorkspaceChanged", _instanceCount);
      // The deactivated callback fires only if the workspace is active, and always before the
      // closed callback, so the configuration sees activation and deactivation in pairs.
      if (_isActive)
      {
        _isActive = false;
        _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
      }
      _workspaceConfiguration.WorkspaceClosed(_workspaceContext, _workspaceView);
      // The owner hears of the close last, after every callback and unsubscription.
      OnWorkspaceClosed?.Invoke(this);
    }

    public void Close()
    {
      _logger.DebugFormat("Instance {0}: Close()", _instanceCount);
      // Closing in the middle of DoAdd would remove the workspace while the configuration is still
      // adding media to it.
      if (_isAddingMedia)
        throw new OwsDiscardAddMediaException("PlanningApi: Close() on Workspace was called while adding media.");
      var mediaSessionModel = _mediaSessionManager.CurrentMediaSession;
      // Without a current media session there is nothing to remove from, so no workflow step is
      // taken.
      if (mediaSessionModel == null)
      {
        return;
      }
      mediaSessionModel.Remove(this);
      // Asks WPF to re-evaluate command availability now that the workspace is gone.
      System.Windows.Input.CommandManager.InvalidateRequerySuggested();
      // Prefers returning to examination and falls back to patient selection; if neither step is
      // allowed, the workflow stays where it is.
      if (_workflowManager.CanPerformWorkflowStep<ExaminationWorkflowStep>())
      {
        _workflowManager.PerformWorkflowStep<ExaminationWorkflowStep>();
      }
      else if (_workflowManager.CanPerformWorkflowStep<PatientSelectionWorkflowStep>())
      {
        _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep>();
      }
      _workflowManager.TryRetrieveWorkflowStep<HomeWorkflowStep>()?.RaiseCanPerformChanged();
    }

    public System.Windows.UIElement TryGetWorkspaceView()
    {
      return _workspaceView;
    }

    public override bool ShouldBePersisted()
    {
      // With no persistence configuration the workspace is never saved.
      if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
      {
        return false;
      }
      return _workspaceConfiguration.SessionPersistenceConfiguration.ShouldBeSaved(_workspaceContext, _workspaceView);
    }

    protected override void OnBeforeToDto()
    {
      if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
      {
        return;
      }
      // The bytes are held only between OnBeforeToDto and OnAfterToDto, which is when the mapper
      // reads _workspacePersistenceDto.
      var persistedWorkspace = _workspaceConfiguration.SessionPersistenceConfiguration.SaveWorkspace(_workspaceContext, _workspaceView);
      if (persistedWorkspace == null)
      {
        // An empty array is required to mean no data, because restore passes Data on without
        // checking it.
        throw new Exception("The persisted workspace must not be null. Pass an empty byte array instead.");
      }
      _workspacePersistenceDto = new WorkspacePersistenceDto(persistedWorkspace);
    }

    protected override void OnAfterToDto()
    {
      // Drops the saved bytes once serialization is done so they are not kept in memory.
      _workspacePersistenceDto = null;
    }

    protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> frames)
    {
      // No frames are stored, so frame restoration always succeeds with no issues; the real
      // restore happens in OnAfterRestore.
      return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
    }

    private void OnAfterRestore()
    {
      if (_workspaceConfiguration.SessionPersistenceConfiguration == null)
      {
        return;
      }
      // Uses the DTO the mapper filled in for this instance when it restored the saved workspace.
      _workspaceConfiguration.SessionPersistenceConfiguration.RestoreWorkspace(_workspaceContext, _workspaceView, _workspacePersistenceDto.Data);
    }

    private void OnWorkspaceChanged(LayoutableView view)
    {
      if (_isClosed)
      {
        _logger.WarnFormat("Instance {0}: OnWorkspaceChanged() was called, but the workspace is already closed", _instanceCount);
      }
      else
      {
        _logger.DebugFormat("Instance {0}: OnWorkspaceChanged()", _instanceCount);
        // Every workspace gets each change event, and only the one whose layout view became
        // current activates; a new layout view deactivates the others.
        if (_lazyView.IsValueCreated && view == _lazyView.Value)
        {
          // Repeated events for an already active workspace are ignored, so callbacks and the
          // workflow step run once per activation.
          if (_isActive)
          {
            return;
          }
          _isActive = true;
          _logger.DebugFormat("Instance {0}: OnWorkspaceChanged() -> PerformWfStep", _instanceCount);
          // The toolbox is shown before the configuration hears of activation, and the
          // plan-and-treat step runs last.
          TryActivateToolbox();
          _workspaceConfiguration.WorkspaceActivated(_workspaceContext, _workspaceView);
          _workflowManager.PerformWorkflowStep<PlanAndTreatWorkflowStep>();
        }
        else
        {
          // If the workspace is already inactive, another view's event changes nothing.
          if (!_isActive)
          {
            return;
          }
          _isActive = false;
          TryDeactivateToolbox();
          _workspaceConfiguration.WorkspaceDeactivated(_workspaceContext, _workspaceView);
        }
      }
    }

    private void TryActivateToolbox()
    {
      if (_lazyToolboxView == null)
      {
        return;
      }
      var toolbarView = _lazyToolboxView.Value;
      WrappingToolboxView view = (WrappingToolboxView)toolbarView.View;
      // Content and title are set only the first time; later activations just register the same
      // toolbox view again.
      if (view.Content == null)
      {
        view.Content = _toolbarView;
        view.SetTitle(_workspaceConfiguration.ToolboxConfiguration.Title);
      }
      _layoutManager.RegisterView(toolbarView);
    }

    private void TryDeactivateToolbox()
    {
      // A toolbox that was never shown has no layout view to unregister.
      if (_lazyToolboxView == null || !_lazyToolboxView.IsValueCreated)
      {
        return;
      }
      _layoutManager.TryUnregisterView(_lazyToolboxView.Value);
    }

    private void OnMediaLocked(IMediaBaseModel mediaBaseModel)
    {
      MediaInternal.Add(mediaBaseModel);
    }

    /// <summary>
    /// Makes this workspace the host that the workspace context hands to the extension's views.
    /// </summary>
    private void InjectWorkspaceHost(IWorkspaceHostStub workspaceHost)
    {
      (_workspaceContext as WorkspaceContext)?.InjectWorkspaceHost(workspaceHost);
    }

    private void OnMediaReleased(IMediaBaseModel mediaBaseModel)
    {
      MediaInternal.Remove(mediaBaseModel);
    }

    private void OnMediaDeprived(DeprivedLock deprivedLock)
    {
      _uiDispatcherContext.Invoke(() =>
      {
        _workspaceConfiguration.LocksDeprivedCallback(_workspaceContext, _workspaceView, deprivedLock);
        Close();
      }
      );
    }

    /// <summary>
    /// Each volume model in the workspace's media is wrapped as a frame, and the result is built
    /// into a list so the wrappers are made once per read.
    /// </summary>
    public IEnumerable<IMediaFrameModel> ExportableMediaFrames => MediaInternal.OfType<IVolumeModel>().Select(volumeModel => new DummyGenXFrame(volumeModel)).ToList();

    private static void DefineMapV1()
    {
      // The persisted bytes are stored as a Base64 string under Data, map version 1.
      MetaDataMapper.DefineMap<WorkspacePersistenceDto>(1, "Evvovik.Api.Planning.WorkspacePersistenceDto", false).ActionTo((m, i) =>
      {
        i.Data = Convert.FromBase64String(m.GetValue<string>("Data"));
      }
      ).ActionFrom((i, m) =>
      {
        m.SetValue("Data", "Evvovik.Api.Planning.WorkspacePersistenceDto", 1, Convert.ToBase64String(i.Data));
      }
      );
      // Restoring a model fills _workspacePersistenceDto and then calls OnAfterRestore to hand the
      // bytes back to the configuration.
      MetaDataMapper.DefineMap<WrappingWorkspaceModel>(1, "Evvovik.Api.Planning.WrappingWorkspaceModel", false).Prop<WorkspacePersistenceDto, WorkspacePersistenceDto>(i => i._workspacePersistenceDto).ActionTo((m, i) =>
      {
        i.OnAfterRestore();
      }
      );
    }

    /// <summary>
    /// Shared by all instances and only changed through Interlocked.Increment.
    /// </summary>
    private static int _globalInstanceCount;
    private readonly ILayoutManager _layoutManager;
    private readonly IUIDispatcherContext _uiDispatcherContext;
    private readonly IWorkspaceContext _workspaceContext;
    private readonly WorkspaceConfiguration _workspaceConfiguration;
    private readonly Func<MemCostCalculator> _calcAddMemCostHelperFactory;
    private readonly IPatientClosable _patientClosable;
    private readonly Lazy<LayoutableView> _lazyView;
    private readonly Lazy<LayoutableView> _lazyToolboxView;
    private readonly Func<IQueryService> _queryServiceFactory;
    private readonly Func<IQueryServiceWithLegacyData> _queryServiceFactoryWithLegacyData;
    private readonly IMediaFactory _mediaFactory;
    private readonly IWorkflowManager _workflowManager;
    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly LayoutEvents.WorkspaceChangedEvent _workspaceChangedEvent;
    private readonly ILogger _logger;
    private readonly int _instanceCount;
    private readonly System.Windows.UIElement _workspaceView;
    private readonly System.Windows.UIElement _toolbarView;
    /// <summary>
    /// Holds a value only around serialization or after restore; null otherwise.
    /// </summary>
    private WorkspacePersistenceDto _workspacePersistenceDto;
    /// <summary>
    /// True between activation and deactivation; guards the activated and deactivated callbacks
    /// against repeats.
    /// </summary>
    private bool _isActive;
    private bool _isClosed;
    /// <summary>
    /// True only while DoAdd runs; Close throws while it is set.
    /// </summary>
    private bool _isAddingMedia;
  }
}
