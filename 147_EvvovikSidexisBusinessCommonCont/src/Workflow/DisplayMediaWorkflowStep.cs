/*
 * Opens a set of media in the current media session once the required modules are loaded and the
 * media still belong to the registered patient. CanPerform(payload) runs these checks
 * synchronously, and Perform(payload) hands the real work to a thread-pool thread. That thread
 * reloads fresh summaries, makes outsourced media accessible through the relocation workflow, and
 * adds media or frames to a workspace while user input is locked. Failures are logged and shown as
 * confirm messages. The payload is signalled when the background work ends, provided the state
 * could be cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaRelocation;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.Workflow
{
  using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;

  public sealed class DisplayMediaWorkflowStep : IWorkflowStep<DisplayPayload>, IWorkflowStep
  {
    private const string MEDIA_RELOCATION_CLIENT_MODULE_NAME = "Business.MediaRelocation.Client";
    private const string VOLUME_ADJUSTMENT_CLIENT_MODULE_NAME = "VolumeAdjustment";
    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly IMediaWorkspaceSelectionStrategies _selectionStrategies;
    /// <summary>
    /// A factory rather than an instance, so a relocation workflow is only created when outsourced
    /// roots actually need it.
    /// </summary>
    private readonly Func<IMediaRelocationWorkflow> _mediaRelocationWorkflow;
    private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
    private readonly IUserInputController _userInputController;
    private readonly IMediaSummaryGateway _mediaSummaryGateway;
    private readonly IConfirmMessageController _confirmMessageController;
    private readonly ILogger _logger;
    private readonly IMediaSummaryContainerBuilder _mediaSummaryContainerBuilder;
    private readonly IModuleInitializationService _moduleInitializationService;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    /// <summary>
    /// Cached readiness of the volume adjustment module, set either at construction or by the
    /// module-ready event. CheckRequiredModules queries the service directly instead of reading
    /// this flag.
    /// </summary>
    private bool _volumeAdjustmentModuleLoaded;

    public DisplayMediaWorkflowStep(ILoggerService loggerService, IUserInputController userInputController, IMediaSessionManager mediaSessionManager, IMediaWorkspaceSelectionStrategies selectionStrategies, Func<IMediaRelocationWorkflow> mediaRelocationWorkflow, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow, IMediaSummaryGateway mediaSummaryGateway, IConfirmMessageController confirmMessageController, IMediaSummaryContainerBuilder mediaSummaryContainerBuilder, IModuleInitializationService moduleInitializationService, IPatientRegistrationManager patientRegistrationManager)
    {
      this._userInputController = userInputController;
      this._mediaSummaryGateway = mediaSummaryGateway;
      this._confirmMessageController = confirmMessageController;
      this._mediaSummaryContainerBuilder = mediaSummaryContainerBuilder;
      this._mediaSessionManager = mediaSessionManager;
      this._selectionStrategies = selectionStrategies;
      this._mediaRelocationWorkflow = mediaRelocationWorkflow;
      this._showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
      this._logger = loggerService.GetLogger(this.GetType());
      this._moduleInitializationService = moduleInitializationService;
      this._patientRegistrationManager = patientRegistrationManager;
      // If the module is already loaded, no subscription is needed. Otherwise the handler below
      // waits for its ready notification.
      this._volumeAdjustmentModuleLoaded = this._moduleInitializationService.IsModuleLoaded("VolumeAdjustment");
      if (this._volumeAdjustmentModuleLoaded)
        return;
      this._moduleInitializationService.ModuleInitializationReady += new EventHandler<InitializationReadyEventArgs>(this.HandleModuleInitializationReady);
    }

    /// <summary>
    /// Raised only when the volume adjustment module becomes ready after this step was constructed.
    /// </summary>
    public event Action<object, EventArgs> CanPerformChanged;

    public bool CanTerminate()
    {
      return true;
    }

    internal bool CheckRequiredModules()
    {
      if (this._moduleInitializationService.IsModuleLoaded("VolumeAdjustment"))
        return true;
      return false;
    }

    /// <summary>
    /// The parameterless overload always refuses. The real checks live in
    /// CanPerform(DisplayPayload).
    /// </summary>
    public bool CanPerform()
    {
      return false;
    }

    public void Perform(DisplayPayload displayPayload)
    {
      // Returns at once. Completion is reported through displayPayload.Signal in the private
      // Perform, so a caller that needs the result must wait on the payload.
      ThreadPool.QueueUserWorkItem(new WaitCallback(this.Perform), displayPayload);
    }

    public void OnTerminated()
    {
    }

    public void Perform()
    {
    }

    /// <summary>
    /// The checks run in order: the volume adjustment module, then the outsourced-media check, then
    /// patient ownership. Only the last failure shows a warning, so this check has a visible side
    /// effect.
    /// </summary>
    public bool CanPerform(DisplayPayload displayPayload)
    {
      if (!this.CheckRequiredModules())
        return false;
      // Short-circuit evaluation means the gateway reload only happens when the relocation module
      // is missing and the role is ServiceProvider. One outsourced container is then enough to
      // refuse.
      if (!this._moduleInitializationService.IsModuleLoaded(MEDIA_RELOCATION_CLIENT_MODULE_NAME) && RestRoleProvider.Role == OwsRestRole.OwsRestRoles.ServiceProvider && this.GetUpdatedMediaSummaryContainers(displayPayload.MediaToDisplay.ToList<IMediaSummaryContainer>()).Any<IMediaSummaryContainer>(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced))
      {
        this._logger.Debug("CanPerform: MediaRelocationModule is not loaded yet!");
        return false;
      }
      // With no registered patient, control falls through to the media-has-moved warning and
      // false.
      if (this._patientRegistrationManager.RegisteredPatient != null && this.IsMediaToDisplayAssignedToCurrentPatient(this._patientRegistrationManager.RegisteredPatient.Guid, displayPayload.MediaToDisplay))
        return true;
      this._confirmMessageController.Show(new ConfirmMessage(Resources.Warning_MediaHasMoved, null, false));
      return false;
    }

    /// <summary>
    /// True only for a non-empty payload whose containers all share one PatientGuid. A null
    /// PatientGuid forms its own group, so containers with guids A, A and null give two groups and
    /// return false.
    /// </summary>
    internal static bool CouldPerform(DisplayPayload displayPayload)
    {
      if (displayPayload.MediaToDisplay.Any<IMediaSummaryContainer>())
        return displayPayload.MediaToDisplay.GroupBy<IMediaSummaryContainer, Guid?>(mediaSummaryContainer => mediaSummaryContainer.Info.PatientGuid).Count<IGrouping<Guid?, IMediaSummaryContainer>>() == 1;
      return false;
    }

    /// <summary>
    /// Another module's notification keeps the subscription alive. Once the flag is true, the
    /// handler unsubscribes so it runs no further.
    /// </summary>
    private void HandleModuleInitializationReady(
      object sender,
      InitializationReadyEventArgs args)
    {
      if (args.ModuleName == "VolumeAdjustment")
      {
        this._volumeAdjustmentModuleLoaded = true;
        this.RaiseCanPerformChanged();
      }
      if (!this._volumeAdjustmentModuleLoaded)
        return;
      this._moduleInitializationService.ModuleInitializationReady -= new EventHandler<InitializationReadyEventArgs>(this.HandleModuleInitializationReady);
    }

    private void RaiseCanPerformChanged()
    {
      // The delegate is copied to a local so a concurrent unsubscribe between the null check and
      // the call cannot cause a null invocation.
      Action<object, EventArgs> canPerformChanged = this.CanPerformChanged;
      if (canPerformChanged == null)
        return;
      canPerformChanged(this, new EventArgs());
    }

    private void Perform(object state)
    {
      DisplayPayload displayPayload = null;
      try
      {
        displayPayload = (DisplayPayload) state;
        // The lock is held while the inner catch blocks show their messages. Exceptions caught by
        // the outer handlers are reported only after the lock has been disposed.
        using (this._userInputController.LockWithProgress())
        {
          List<IMediaSummaryContainer> containers = this.GetUpdatedMediaSummaryContainers(displayPayload.MediaToDisplay.ToList<IMediaSummaryContainer>());
          // Ownership is rechecked on the reloaded containers, because CanPerform ran earlier and
          // on a different thread.
          if (!this.IsMediaToDisplayAssignedToCurrentPatient(this._patientRegistrationManager.RegisteredPatient.Guid, containers))
          {
            this._confirmMessageController.Show(new ConfirmMessage(Resources.Warning_MediaHasMoved, null, false));
            return;
          }
          try
          {
            // Outsourced media are first passed through the relocation workflow, and only the
            // collection it returns is added to the session.
            this.AddPayloadToSession(displayPayload, this.GetAccessibleMedia(containers));
            return;
          }
          catch (MissingMbmException ex)
          {
            this._logger.Error("Could not add media to the current session.", ex);
            this._confirmMessageController.Show(new ConfirmMessage(Resources.Warning_OpenMediaFailed, null, false));
            return;
          }
          catch (LockException ex)
          {
            this._logger.Error("Could not add media to the current session as it cannot be locked.", ex);
            // The message is built from the lock validation state and the locks that block the
            // media.
            this._confirmMessageController.Show(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, ex.BlockingLockInfos), VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, false));
            return;
          }
        }
      }
      catch (ThreadAbortException ex)
      {
        this._logger.Error("An exception of type " + ex.GetType().FullName + " occurred during execution of a DisplayMediaWorkflowStep", ex);
        // ResetAbort cancels the pending abort, so the thread-pool thread can go on to show the
        // failure message and run the finally block.
        Thread.ResetAbort();
        this._confirmMessageController.Show(new ConfirmMessage(Resources.Warning_OpenMediaFailed, null, false));
      }
      catch (Exception ex)
      {
        this.HandleExecutionException(ex);
      }
      finally
      {
        // The null check is needed because displayPayload stays null if the cast of state failed.
        displayPayload?.Signal();
      }
    }

    /// <summary>
    /// Collects the distinct context roots of outsourced containers. With none, the input list is
    /// returned unchanged and no relocation workflow is created.
    /// </summary>
    private IReadOnlyCollection<IMediaSummaryContainer> GetAccessibleMedia(List<IMediaSummaryContainer> sourceContainer)
    {
      List<IRootTreeNode<TypedMediaSummary>> outsourcedRoots = sourceContainer.Where<IMediaSummaryContainer>(mediaSummaryContainer => mediaSummaryContainer.Info.IsOutsourced).Select<IMediaSummaryContainer, IRootTreeNode<TypedMediaSummary>>(mediaSummaryContainer => mediaSummaryContainer.ContainerContext.ContextRoot).Distinct<IRootTreeNode<TypedMediaSummary>>().ToList<IRootTreeNode<TypedMediaSummary>>();
      if (!outsourcedRoots.Any<IRootTreeNode<TypedMediaSummary>>())
        return sourceContainer;
      return this._mediaRelocationWorkflow().TryMakeMediaAccessible(sourceContainer, outsourcedRoots);
    }

    private bool IsMediaToDisplayAssignedToCurrentPatient(
      Guid patientGuid,
      IEnumerable<IMediaSummaryContainer> mediaToDisplay)
    {
      // Any container assigned to a different patient fails the check at once. Containers with no
      // patient are checked below.
      if (mediaToDisplay.Where<IMediaSummaryContainer>(mediaSummaryContainer =>
      {
        Guid? mediaPatientGuid = mediaSummaryContainer.Info.PatientGuid;
        return mediaPatientGuid.HasValue && mediaPatientGuid.GetValueOrDefault() != patientGuid;
      }).Any<IMediaSummaryContainer>())
        return false;
      // Media without a patient guid pass only if the gateway lists them under this patient. For
      // example, if unassigned guids {X, Y} meet patient summaries {X, Z}, Y is missing and the
      // result is false.
      List<Guid> unassignedMediaGuids = mediaToDisplay.Where<IMediaSummaryContainer>(mediaSummaryContainer => !mediaSummaryContainer.Info.PatientGuid.HasValue).Select<IMediaSummaryContainer, Guid>(mediaSummaryContainer => mediaSummaryContainer.Info.Guid).ToList<Guid>();
      if (!unassignedMediaGuids.Any<Guid>())
        return true;
      // The gateway is queried only when at least one unassigned medium exists.
      IEnumerable<Guid> currentMediaOfPatientGuids = this._mediaSummaryGateway.GetSummarySetByPatientGuid(patientGuid).Summaries.Select<IMediaSummary, Guid>(mediaSummary => mediaSummary.Guid);
      return unassignedMediaGuids.All<Guid>(guid => currentMediaOfPatientGuids.Contains<Guid>(guid));
    }

    private void AddPayloadToSession(
      DisplayPayload displayPayload,
      IReadOnlyCollection<IMediaSummaryContainer> accessibleMedia)
    {
      // When the payload carries no selection strategy, OpenThenCatalog is used.
      IMediaWorkspaceSelectionStrategy selectionStrategy = displayPayload.WorkspaceSelectionStrategy ?? this._selectionStrategies.OpenThenCatalog;
      IMediaSessionModel mediaSession = this._mediaSessionManager.GetOrCreateCurrentMediaSession();
      IMediaWorkspaceModel mediaWorkspaceModel;
      bool added;
      // A frame payload adds frames from its AddFramesContext and ignores accessibleMedia. Any
      // other payload adds the accessible media containers.
      if (displayPayload is DisplayFramePayload displayFramePayload)
      {
        added = mediaSession.TryAddFrames(selectionStrategy, displayFramePayload.AddFramesContext, out mediaWorkspaceModel);
      }
      else
      {
        IEnumerable<IMediaFrameModel> addedFrames;
        added = mediaSession.TryAddMedia(selectionStrategy, accessibleMedia, out mediaWorkspaceModel, out addedFrames);
      }
      // When nothing was added, the current workspace stays as it was and nothing is shown.
      if (!added)
        return;
      // The workspace must be made current before the show workflow runs, so that the workflow
      // displays it.
      mediaSession.CurrentMediaWorkspace = mediaWorkspaceModel;
      this._showCurrentWorkspaceWorkflow.TryExecute();
    }

    /// <summary>
    /// Rebuilds containers from freshly loaded summaries, preserving the input order.
    /// </summary>
    private List<IMediaSummaryContainer> GetUpdatedMediaSummaryContainers(
      IReadOnlyCollection<IMediaSummaryContainer> mediaSummaryContainers)
    {
      List<IMediaSummaryContainer> containers = mediaSummaryContainers.ToList<IMediaSummaryContainer>();
      // The Guids of every summary inside each container are gathered, so one gateway call
      // refreshes them all.
      IMediaSummarySet mediaSummarySet = this._mediaSummaryGateway.GetSummarySet(containers.SelectMany<IMediaSummaryContainer, IMediaSummary>(mediaSummaryContainer => mediaSummaryContainer.GetContainingSummaries()).Select<IMediaSummary, Guid>(mediaSummary => mediaSummary.Guid));
      List<IMediaSummaryContainer> newContainer = this._mediaSummaryContainerBuilder.BuildContainer(mediaSummarySet, false).ToList<IMediaSummaryContainer>();
      // Each original container is replaced by the rebuilt one with the same Info.Hash. Single
      // throws unless exactly one match exists. If the builder returns nothing, the originals are
      // kept unchanged.
      if (newContainer.Count > 0)
        containers = containers.Select<IMediaSummaryContainer, IMediaSummaryContainer>(mediaSummaryContainer => newContainer.Single<IMediaSummaryContainer>(summaryContainer => summaryContainer.Info.Hash == mediaSummaryContainer.Info.Hash)).ToList<IMediaSummaryContainer>();
      return containers;
    }

    private void HandleExecutionException(Exception exception)
    {
      // The search for a LockException starts at the first inner exception and walks the chain.
      // With A wrapping B wrapping LockException, the lock message is shown, while the top-level
      // exception itself is never tested.
      Exception innerException = exception.InnerException;
      while (innerException != null && !(innerException is LockException))
        innerException = innerException.InnerException;
      this._logger.Error("An exception of type " + exception.GetType().FullName + " occurred during execution of a DisplayMediaWorkflowStep", exception);
      if (innerException is LockException ex)
      {
        this._logger.Warn("A lock exception occurred while performing a DisplayMediaWorkflowStep.", ex);
        this._confirmMessageController.Show(new ConfirmMessage(LockerDefinitions.CreateLockFailedMessage(ex.LockerValidationState, ex.BlockingLockInfos), VelnoLin.Resources.Properties.BasicResources.InfoMessageTitle, false));
      }
      else
        this._confirmMessageController.Show(new ConfirmMessage(Resources.Warning_OpenMediaFailed, null, false));
    }
  }
}
