/*
 * Deletes and restores media trees after user confirmation, and keeps the open media session
 * consistent when media disappear or come back. DeleteMediaAsync asks for the administrator
 * password unless messages are suppressed, then checks objections. It deletes an order's viewset
 * scan model once no other undeleted viewset medium remains, deletes the media tree, renders the
 * viewset preview on a separate STA thread, logs each affected GUID and removes frames or
 * workspaces that show deleted media. RestoreMedia asks a yes/no question, restores a deleted
 * viewset scan model before the medium and logs restored GUIDs. The constructor subscribes to
 * media-deleted events so that changes from other clients reach the same handlers, and Dispose
 * unsubscribes once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Events.MediaEvents;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Fundamentals.UI.Controls.Dialog;
using VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.ActionQuery;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

namespace Evvovik.Sidexis.Presentation.Common.MediaManagement
{
  /// <summary>
  /// Workflow to delete and restore media objects
  /// </summary>
  public sealed partial class MediaEraserWorkflow : IMediaEraserWorkflow, IDisposable
  {
    #region Members

    /// <summary>
    /// Service for logging purposes
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// The service for logging media deletion purposes
    /// </summary>
    private readonly ILogger _deletionLogger;

    /// <summary>
    /// Service for media session management
    /// </summary>
    private readonly IMediaSessionManager _sessionManager;

    /// <summary>
    /// Internal service for media management
    /// </summary>
    private readonly IMediaManagerInternal _mediaManagerInternal;

    /// <summary>
    /// Service for media management
    /// </summary>
    private readonly IMediaManager _mediaManager;

    /// <summary>
    /// Service for order management
    /// </summary>
    private readonly IOrderManager _orderManager;

    /// <summary>
    /// Service for generic dialog handling
    /// </summary>
    private readonly IDialogService _dialogService;

    /// <summary>
    /// Service for event dispatching
    /// </summary>
    private readonly IOwsEventAggregator _eventAggregator;

    /// <summary>
    /// Service for query of viewset models
    /// </summary>
    private readonly IViewsetQueryService _viewsetQueryService;

    /// <summary>
    /// Service for user management functionalities
    /// </summary>
    private readonly IUserManager _userManager;

    /// <summary>
    /// Service to lock objects
    /// </summary>
    private readonly ILocker _locker;

    /// <summary>
    /// Locally cached user which is administrator
    /// </summary>
    private IUserModel _adminUser;

    /// <summary>
    /// Determines whether this object has been disposed
    /// </summary>
    private bool _isDisposed;

    #endregion

    #region Ctor

    /// <summary>
    /// Initializes a new instance of the <see cref="MediaEraserWorkflow"/> class.
    /// 
    /// </summary>
    /// <param name="loggerService"> Logging service </param>
    /// <param name="sessionManager"> Patient session management </param>
    /// <param name="mediaManagerInternal"> Media management </param>
    /// <param name="mediaManager"> Official media management </param>
    /// <param name="ordermanager"> Order management </param>
    /// <param name="dialogService"> Dialog service </param>
    /// <param name="eventAggregator"> Event aggregator </param>
    /// <param name="viewsetQueryService"> Viewset query service </param>
    /// <param name="usrMgr"> User manager </param>
    /// <param name="locker"> Locker </param>
    public MediaEraserWorkflow(ILoggerService loggerService, IMediaSessionManager sessionManager, IMediaManagerInternal mediaManagerInternal, IMediaManager mediaManager, IOrderManager ordermanager, IDialogService dialogService, IOwsEventAggregator eventAggregator, IViewsetQueryService viewsetQueryService, IUserManager usrMgr, ILocker locker)
    {
      // Two loggers are kept: one per type for diagnostics, and one named "Mark4Deletion" that
      // receives a line for every GUID deleted or restored by this workflow.
      _logger = loggerService.GetLogger(this.GetType());
      _deletionLogger = loggerService.GetLogger("Mark4Deletion");
      _sessionManager = sessionManager;
      _mediaManagerInternal = mediaManagerInternal;
      _mediaManager = mediaManager;
      _orderManager = ordermanager;
      _dialogService = dialogService;
      _eventAggregator = eventAggregator;
      _viewsetQueryService = viewsetQueryService;
      _userManager = usrMgr;
      _locker = locker;

      // The subscription is made at construction, so the instance receives deletion events from
      // other clients until Dispose is called.
      RegisterAtEvents();
    }

    #endregion

    /// <summary>
    /// Deletes media object
    /// </summary>
    /// <param name="mediaBaseModel"> Media object to delete </param>
    /// <param name="suppressUserMessage">Indicates, if a possible user message shall be suppressed.</param>
    /// <param name="cancellationToken">Token used for async operation</param>
    /// <exception cref="T:System.InvalidOperationException"> Media cannot be deleted because it is (partly) used in any media session </exception>
    public async Task DeleteMediaAsync(IMediaBaseModel mediaBaseModel, bool suppressUserMessage = false, CancellationToken cancellationToken = default(CancellationToken))
    {
      // The administrator is fetched on every call and cached in the field. If none is found, the
      // method returns without deleting, even when suppressUserMessage is true, so no exception
      // signals this case.
      _adminUser = await _userManager.FetchAdministratorUserAsync(cancellationToken).ConfigureAwait(false);
      if (_adminUser == null)
      {
        return;
      }

      if (!suppressUserMessage)
      {
        // Displayable media are counted over the whole tree from the root, not just the passed
        // model. For example, a root with two displayable children gives a count of 2, which
        // selects the plural dialog texts.
        List<IMediaBaseModel> mediaList = new List<IMediaBaseModel>();
        mediaList.AddRange(mediaBaseModel.RootNode.GetSelfAndAllChildrenModels());
        bool multiMediaDeletion = mediaList.Count(media => media.MediaDescriptor.IsDisplayable) > 1;
        VelnoLin.Shell.Contracts.Dialog.Option okOption = new VelnoLin.Shell.Contracts.Dialog.Option(BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"));
        VelnoLin.Shell.Contracts.Dialog.Option abortOption = new VelnoLin.Shell.Contracts.Dialog.Option(BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"));
        // Without an administrator password the deletion cannot be confirmed, so an information
        // dialog is shown and nothing is deleted.
        if (string.IsNullOrEmpty(_adminUser.Password))
        {
          _dialogService.ShowOptionsDialog(new OptionsDialogData(BasicResources.DeleteMediaPermanentTitle, WidgetResources.MediaDeleteDialog_NotAuthenticated, new[]
          {
            new VelnoLin.Fundamentals.UI.Controls.Dialog.Option(BasicResources.Ok, new Uri("pack://application:,,,/VelnoLin.Fundamentals.UI.Controls;component/Resources/Icons/IconApply.png"))
          }));
          return;
        }

        // The administrator password is handed to the dialog. Description and question switch
        // between singular and plural wording according to multiMediaDeletion.
        PasswordDialogData passwordDialogData = new PasswordDialogData(BasicResources.DeleteMediaPermanentTitle, multiMediaDeletion ? BasicResources.DeleteManyMediaPermanentDescription : BasicResources.DeleteMediaPermanentDescription, multiMediaDeletion ? BasicResources.DeleteManyMediaQuestion : BasicResources.DeleteMediaQuestion, BasicResources.PasswordDescription, okOption, abortOption, _adminUser.Password, BasicResources.PasswordDisplayModeHint, null);
        bool? result = _dialogService.ShowPasswordDialog(passwordDialogData);
        // The result is a nullable bool, so both false and null cancel the deletion.
        if (result is not true)
        {
          return;
        }
      }

      // check if deletion is possible
      List<QueryObjection> queryObjections = CanDeleteMedia(mediaBaseModel).ToList();
      // Objections are checked only after the password step. With suppressed messages, the
      // descriptions are joined with newlines into an InvalidOperationException; otherwise they
      // are published as a confirm message and the method returns.
      if (queryObjections.IsRejected())
      {
        if (suppressUserMessage)
        {
          throw new InvalidOperationException("Media cannot be deleted permanently: " + queryObjections.Select(queryObjection => queryObjection.Description).Aggregate((current, next) => current + Environment.NewLine + next));
        }

        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(queryObjections.Select(queryObjection => queryObjection.Description), errorIfMissing: false));
        return;
      }

      try
      {
        IReadOnlyCollection<Guid> viewsetMediaGuids;
        // The viewset check runs before the medium itself is deleted, because it judges whether
        // other viewset media are still undeleted while ignoring this medium's GUID. The cast
        // yields null for a model that is not an IMediaBaseModelRoot, and then no viewset handling
        // happens.
        IScanModel scanModel = TryDeleteViewsetIfNecessary(mediaBaseModel as IMediaBaseModelRoot, out viewsetMediaGuids);
        IReadOnlyCollection<Guid> deletedMediaGuids;
        _mediaManagerInternal.DeleteMedia(mediaBaseModel.RootNode, out deletedMediaGuids);
        // The preview thread starts even when scanModel is null; in that case the thread only logs
        // a warning. The call does not wait for rendering to finish.
        CreateViewsetPreviewImageAsync(_logger, scanModel);

        // Viewset scan GUIDs come first, then the GUIDs of the deleted tree. All of them are
        // logged and passed on for session cleanup.
        List<Guid> mediaGuids = new List<Guid>(viewsetMediaGuids);
        mediaGuids.AddRange(deletedMediaGuids);

        foreach (Guid mediaGuid in mediaGuids)
        {
          _deletionLogger.Info($"Media with GUID {mediaGuid} marked for deletion.");
        }

        // Session cleanup runs only when at least one GUID was actually deleted.
        if (mediaGuids.Any())
        {
          OnMediaDeleted(mediaGuids);
        }
      }
      catch (LockException lockException)
      {
        // rethrow, if the user message shall be suppressed
        if (suppressUserMessage)
        {
          // Callers that suppress messages receive the LockException itself. Interactive callers
          // see a lock-failure message built from the validation state and the blocking locks.
          // Other exception types are not caught here.
          throw;
        }
        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos), BasicResources.InfoMessageTitle, false));
      }
    }

    /// <summary>
    /// Restores media object
    /// </summary>
    /// <param name="mediaBaseModel"> Media object to restore </param>
    public void RestoreMedia(IMediaBaseModel mediaBaseModel)
    {
      // Unlike deletion, objections are checked before any dialog is shown, and no password is
      // requested.
      List<QueryObjection> queryObjections = CanRestoreMedia(mediaBaseModel).ToList();
      if (queryObjections.IsRejected())
      {
        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(queryObjections.Select(queryObjection => queryObjection.Description), errorIfMissing: false));
        return;
      }

      VelnoLin.Fundamentals.UI.Controls.Dialog.Option okOption = new VelnoLin.Fundamentals.UI.Controls.Dialog.Option(BasicResources.Yes, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconApply.png"), isDefault: true);
      VelnoLin.Fundamentals.UI.Controls.Dialog.Option cancelOption = new VelnoLin.Fundamentals.UI.Controls.Dialog.Option(BasicResources.No, new Uri("pack://application:,,,/VelnoLin.Resources;component/Icons/IconCancel.png"));
      // The returned option is compared by reference with the cancelOption instance; any other
      // return value goes on to restore.
      if (_dialogService.ShowOptionsDialog(new OptionsDialogData(WidgetResources.MediaRestoreDialog_RestoreMedia, WidgetResources.MediaRestoreDialog_QuestionRestoreMedia, new[]
      {
        okOption,
        cancelOption
      }.ToList())) == cancelOption)
      {
        return;
      }

      try
      {
        IReadOnlyCollection<Guid> scanModelRestoreMediaGuids;
        // A deleted viewset scan model is restored before the medium. Its preview is refreshed
        // synchronously here, unlike the separate thread used on deletion.
        IScanModel scanModel = TryRestoreViewsetIfNecessary(mediaBaseModel, out scanModelRestoreMediaGuids);
        _mediaManagerInternal.RestoreMedia(mediaBaseModel, out var restoredMedia);
        if (scanModel != null)
        {
          scanModel.CreateOrRefreshPreviewImage();
        }

        // Restored viewset GUIDs and restored media GUIDs are combined only for the deletion log;
        // no session handler is called on this path.
        List<Guid> mediaGuids = new List<Guid>(scanModelRestoreMediaGuids);
        mediaGuids.AddRange(restoredMedia);
        foreach (Guid mediaGuid in mediaGuids)
        {
          _deletionLogger.Info($"Media with GUID {mediaGuid} restored.");
        }
      }
      catch (LockException)
      {
        // A lock conflict during restore shows a generic message and is not rethrown, so callers
        // cannot tell that the restore failed.
        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(WidgetResources.MediaRestoreDialog_MediaRestoreNotPossible, errorIfMissing: false));
      }
    }

    #region IDisposable implementation

    public void Dispose()
    {
      Dispose(true);
      // The finalizer is suppressed because all cleanup happens in Dispose(bool).
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Additional Methods

    /// <summary>
    /// Returns the order's viewset scan model so the caller can refresh its preview, and deletes
    /// that scan model only when no other viewset medium stays undeleted. For example, with scan S
    /// and images A and B, deleting A while B is live keeps S. Deleting A after B is already
    /// deleted removes S and reports S's deleted GUIDs. On early exits the out list stays empty and
    /// null is returned.
    /// </summary>
    private IScanModel TryDeleteViewsetIfNecessary(IMediaBaseModel medium, out IReadOnlyCollection<Guid> deletedMediaGuids)
    {
      deletedMediaGuids = new List<Guid>();
      if (medium == null)
      {
        return null;
      }

      // The order GUID is read from the Parent of the node found by TryGetOrderFromTree; a missing
      // node or a missing parent both end viewset handling.
      Guid? orderGuid = medium.TryGetOrderFromTree()?.Parent;
      if (!orderGuid.HasValue)
      {
        return null;
      }

      IScanModel scanModel = _viewsetQueryService.TryGetViewsetScanModel(_orderManager.GetOrderModel(orderGuid.Value));
      if (scanModel == null)
      {
        return null;
      }

      // Every scan-model and image GUID of the viewset, apart from the scan model itself, is
      // loaded. Any model that is neither deleted nor the medium being deleted keeps the viewset
      // alive.
      if (_viewsetQueryService.GetAllScanModelAndImageGuidsFromViewset(medium.RootNode).Where(guid => guid != scanModel.Guid).Select(guid => _mediaManager.GetMediaModel<IMediaBaseModel>(guid)).Any(mediaModel => !mediaModel.IsDeleted && mediaModel.Guid != medium.Guid))
      {
        return scanModel;
      }

      _mediaManagerInternal.DeleteMedia(scanModel, out deletedMediaGuids);
      return scanModel;
    }

    /// <summary>
    /// The scan model is restored only if it is marked deleted, but it is returned in either case
    /// so the caller can refresh the preview. Despite its name, the out parameter receives the
    /// restored GUIDs.
    /// </summary>
    private IScanModel TryRestoreViewsetIfNecessary(IMediaBaseModel medium, out IReadOnlyCollection<Guid> deletedMediaGuids)
    {
      deletedMediaGuids = new List<Guid>();
      if (medium == null)
      {
        return null;
      }

      Guid? orderGuid = medium.TryGetOrderFromTree()?.Parent;
      if (!orderGuid.HasValue)
      {
        return null;
      }

      IOrderModel orderModel = _orderManager.GetOrderModel(orderGuid.Value);
      IScanModel scanModel = _viewsetQueryService.TryGetViewsetScanModel(orderModel);
      if (scanModel != null && scanModel.IsDeleted)
      {
        _mediaManagerInternal.RestoreMedia(scanModel, out deletedMediaGuids);
      }

      return scanModel;
    }

    /// <summary>
    /// Not a Task-based method. It starts a dedicated, unjoined STA thread and packs logger and
    /// scan model into one Tuple, because the thread start accepts a single object argument.
    /// </summary>
    private static void CreateViewsetPreviewImageAsync(ILogger logger, IScanModel scanModel)
    {
      logger.Info("######### STARTING ASYNC PREVIEW RENDERING THREAD For IO image deletion!");
      Thread forForegroundViewsetRenderingThread = new Thread(PerformViewsetPreviewImageRendering);
      forForegroundViewsetRenderingThread.Name = "ForegroundViewsetRenderingThread";
      forForegroundViewsetRenderingThread.SetApartmentState(ApartmentState.STA);
      forForegroundViewsetRenderingThread.Start(new Tuple<ILogger, IScanModel>(logger, scanModel));
    }

    private static void PerformViewsetPreviewImageRendering(object state)
    {
      // An unexpected or null state gives a null scan model and possibly a null logger, hence the
      // null-conditional Warn call.
      IScanModel scanModel = (state is Tuple<ILogger, IScanModel> tuple) ? tuple.Item2 : null;
      ILogger logger = (state as Tuple<ILogger, IScanModel>)?.Item1;
      if (scanModel == null)
      {
        logger?.Warn("Creating/Refreshing of the preview image for the concerned viewset has not been executed, as the given scan model is null.");
        return;
      }

      scanModel.CreateOrRefreshPreviewImage();
    }

    private void OnMediaDeleted(IEnumerable<Guid> mediaGuids)
    {
      // The sequence is materialized once so the delegate works on a fixed list; a null input
      // becomes an empty list. The handler runs through StaThreadHelper.StaInvoke.
      IList<Guid> mediaGuidsList = mediaGuids as IList<Guid> ?? mediaGuids?.ToList() ?? new List<Guid>();
      StaThreadHelper.StaInvoke(delegate
      {
        HandleMediaDeleted(mediaGuidsList);
      });
    }

    private void HandleMediaDeleted(ICollection<Guid> mediaGuids)
    {
      // Caches are invalidated before the session check, so this happens even when no media
      // session is open.
      _mediaManager.InvalidateCache(mediaGuids);

      IMediaSessionModel mediaSessionModel = _sessionManager.CurrentMediaSession;
      if (mediaSessionModel == null)
      {
        return;
      }

      // close all concerned workspaces
      foreach (var workspace in mediaSessionModel.OpenMediaWorkspaces.Where(workspace => workspace.Media.Any(medium => mediaGuids.Contains(medium.Guid))).ToList())
      {
        // Workspaces are snapshotted with ToList because mediaSessionModel.Remove may change
        // OpenMediaWorkspaces. For each deleted GUID, the frames whose MediaRoot matches are
        // collected.
        List<IMediaFrameModel> mediaFrames = new List<IMediaFrameModel>();
        foreach (Guid mediaGuid in mediaGuids)
        {
          mediaFrames.AddRange(workspace.MediaFrames.Where(frame => frame.MediaRoot.Guid == mediaGuid).ToList());
        }

        // A workspace can list a medium without holding a frame for it; this is logged and the
        // workspace is left unchanged.
        if (mediaFrames.Any() == false)
        {
          _logger.Warn("Media that was contained in the media list of a workspace (type " + workspace.LogicalTypeName + ") didn't have any frames in that workspace.");
          continue;
        }

        // check if closing of the frames is possible
        List<QueryObjection> removeObjections = workspace.CanRemoveQuery(mediaFrames).ToList();
        // Removing just the affected frames is tried first. If that is objected, closing the whole
        // workspace is tried. If that is objected too, only an error is logged and the workspace
        // stays open.
        if (removeObjections.IsUnobjected())
        {
          workspace.Remove(mediaFrames);
        }
        else
        {
          _logger.Warn("Removal of frame which shows deleted media failed. Reason: " + string.Join(",", removeObjections) + ". Trying to close entire workspace instead.");
          List<QueryObjection> closeQueryObjections = ((IClosable)workspace).CanCloseQuery().ToList();
          if (closeQueryObjections.IsUnobjected())
          {
            mediaSessionModel.Remove(workspace);
          }
          else
          {
            _logger.Error($"Closing of Workspace {workspace} which contains deleted media failed. Reason: {string.Join(",", closeQueryObjections)}");
          }
        }
      }
    }

    private void OnMediaRestored(IEnumerable<Guid> mediaGuids)
    {
      // Same materialization as in OnMediaDeleted, so the delegate handles a fixed, non-null list.
      IList<Guid> mediaGuidsList = mediaGuids as IList<Guid> ?? mediaGuids?.ToList() ?? new List<Guid>();
      StaThreadHelper.StaInvoke(delegate
      {
        HandleMediaRestored(mediaGuidsList);
      });
    }

    private void HandleMediaRestored(ICollection<Guid> mediaGuids)
    {
      // Without a session, every restored GUID is invalidated. With a session, invalidation
      // happens only per light-desk workspace that contains a restored medium, so nothing is
      // invalidated when no such workspace exists.
      var mediaSessionModel = _sessionManager.CurrentMediaSession;
      if (mediaSessionModel == null)
      {
        _mediaManager.InvalidateCache(mediaGuids);
        return;
      }

      foreach (var lightDeskWorkspace in mediaSessionModel.OpenMediaWorkspaces.OfType<ILightDeskWorkspaceModel>().Where(workspace => workspace.Media.Any(medium => mediaGuids.Contains(medium.Guid))).ToList())
      {
        var frameMediaGuids = new List<Guid>();
        foreach (Guid mediaGuid in mediaGuids)
        {
          // frameMediaGuids is reassigned on each pass, so after the loop it holds the frame GUIDs
          // matching the last entry of mediaGuids. Those GUIDs are excluded from the following
          // invalidation.
          frameMediaGuids = lightDeskWorkspace.MediaFrames.Where(frame => (frame.MediaRoot.Guid == mediaGuid)).Select(frame => frame.MediaRoot.Guid).ToList();
        }
        _mediaManager.InvalidateCache(mediaGuids.Except(frameMediaGuids));
      }
    }

    #endregion

    #region Event Handling
    /// <summary>
    /// Opts in at events
    /// </summary>
    private void RegisterAtEvents()
    {
      // The handler runs on the publisher's thread; the UI-related work is then passed on through
      // StaThreadHelper.StaInvoke in OnMediaDeleted or OnMediaRestored.
      _eventAggregator.GetEvent<MediaDeletedEvent>().Subscribe(OnMediaDeletedEventReceived, OwsThreadOption.PublisherThread, true);
    }

    private void OnMediaDeletedEventReceived(MediaDeletedArgument mediaDeleteArgs)
    {
      // Events raised by this client are ignored; local deletions already trigger session cleanup
      // from DeleteMediaAsync.
      if (mediaDeleteArgs.WasSentFromAnotherClient == false)
      {
        return;
      }

      _logger.DebugFormat("MediaDeleteNotification received: {0}, ({1})", mediaDeleteArgs.MediaDeletionType, string.Join(",", mediaDeleteArgs.MediaGuids.Select(id => id.ToString())));
      // Delete and Purge both lead to the deletion cleanup, Restore leads to the restore handling,
      // and any other deletion type is only logged.
      if (mediaDeleteArgs.MediaDeletionType == MediaDeletionType.Delete || mediaDeleteArgs.MediaDeletionType == MediaDeletionType.Purge)
      {
        OnMediaDeleted(mediaDeleteArgs.MediaGuids);
      }
      else if (mediaDeleteArgs.MediaDeletionType == MediaDeletionType.Restore)
      {
        OnMediaRestored(mediaDeleteArgs.MediaGuids);
      }
    }

    /// <summary>
    /// Opts out of registered at events
    /// </summary>
    private void DeregisterFromEvents()
    {
      _eventAggregator.GetEvent<MediaDeletedEvent>().Unsubscribe(OnMediaDeletedEventReceived);
    }
    #endregion

    private void Dispose(bool disposing)
    {
      // Repeated calls return early, so the event is unsubscribed only once.
      if (_isDisposed)
      {
        return;
      }

      DeregisterFromEvents();
      _isDisposed = true;
    }
  }
}
