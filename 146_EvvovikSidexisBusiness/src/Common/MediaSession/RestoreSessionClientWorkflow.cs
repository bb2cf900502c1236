/*
 * Restores a saved media session for a patient. It first makes sure the session's patient is
 * registered and that any unsaved current session is saved or the restore is cancelled, then runs
 * the restore on a background task. RestoreSession refuses to start while the VolumeAdjustment
 * module is not loaded or while another restore is in flight. It sets _isRestoring and takes a
 * progress lock on user input, and both are released on each preparation exit or when the
 * background continuation ends. Issues returned by the media session manager are turned into one
 * confirmation message before the current workspace is shown. SaveSession decides whether the
 * current session is saved silently, saved under a title the user chooses, or whether the restore
 * is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Sidexis.Business.Common.MediaSession
{
  // The type, not the sibling namespace Evvovik.Sidexis.Business.Common.ConfirmMessage.
  using ConfirmMessage = VelnoLin.Business.Model.Contracts.Events.ConfirmMessage;

  public sealed class RestoreSessionClientWorkflow
  {
    /// <summary>
    /// PatientLocked and Unknown share the generic partial-restore text. An issue missing from this
    /// map is shown by its enum name, and a warning is logged.
    /// </summary>
    private static readonly IDictionary<WorkspaceRestorationIssue, string> _restorationNotificationDictionary = new Dictionary<WorkspaceRestorationIssue, string>
    {
      { WorkspaceRestorationIssue.PatientLocked, BasicResources.ConfirmPartialRestoreDueToErrors },
      { WorkspaceRestorationIssue.Unknown, BasicResources.ConfirmPartialRestoreDueToErrors },
      { WorkspaceRestorationIssue.DeletedMedia, BasicResources.ConfirmPartialRestoreDueToDeletedMedia },
      { WorkspaceRestorationIssue.NoLockAcquired, BasicResources.ConfirmPartialRestoreDueToNoLockAcquired }, 
      { WorkspaceRestorationIssue.InsufficientMemory, BasicResources.ConfirmPartialRestoreDueToInsufficientMemory }, 
      { WorkspaceRestorationIssue.ExcludedMedia, BasicResources.ConfirmPartialRestoreDueToExcludedMedia },
      { WorkspaceRestorationIssue.MovedMedia, BasicResources.ConfirmPartialRestoreDueToMovedMedia },
      { WorkspaceRestorationIssue.LayoutConfigurationNotAvailable, BasicResources.ConfirmNoRestoreDueToInvalidWorkspaces }
    };

    private readonly IUserInputController _userInputController;
    private readonly IWorkflowManager _workflowManager;
    private readonly IMediaSessionManager _mediaSessionManager;
    private readonly IOwsEventAggregator _eventAggregator;
    private readonly IModuleInitializationService _moduleInitializationService;
    private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
    private readonly IPatientRegistrationManager _patientRegistrationManager;
    private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;

    private readonly ILogger _logger;

    /// <summary>
    /// Blocks overlapping restores. It is set before any work starts and cleared on every exit of
    /// RestoreSession, in the continuation's finally, or by ResetRestoreSessionLock.
    /// </summary>
    private bool _isRestoring;

    /// <summary>
    /// Restores are ignored until this is true. It becomes true at construction if the module is
    /// already loaded, or later in the ModuleInitializationReady handler.
    /// </summary>
    private bool _isVolumeAdjustmentLoaded;

    public RestoreSessionClientWorkflow(IUserInputController userInputController, IWorkflowManager workflowManager, IMediaSessionManager mediaSessionManager, IOwsEventAggregator eventAggregator, ILoggerService loggerService, ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow, IPatientRegistrationManager patientRegistrationManager, ISaveSessionInteractionHandler saveSessionInteractionHandler, IModuleInitializationService moduleInitializationService)
    {
      _userInputController = userInputController;
      _workflowManager = workflowManager;
      _mediaSessionManager = mediaSessionManager;
      _eventAggregator = eventAggregator;
      _showCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
      _patientRegistrationManager = patientRegistrationManager;
      _saveSessionInteractionHandler = saveSessionInteractionHandler;

      _logger = loggerService.GetLogger(GetType());

      _moduleInitializationService = moduleInitializationService;
      // The handler is subscribed before IsModuleLoaded is checked, so a ready notification raised
      // after the check is still seen.
      _moduleInitializationService.ModuleInitializationReady += HandleModuleInitializationServiceModuleInitializationReady;

      _isVolumeAdjustmentLoaded = _moduleInitializationService.IsModuleLoaded("VolumeAdjustment");

      if (_isVolumeAdjustmentLoaded)
      {
        // The module is already loaded, so no further ready notifications are needed.
        _moduleInitializationService.ModuleInitializationReady -= HandleModuleInitializationServiceModuleInitializationReady;
      }
    }
    
    public void RestoreSession(MediaSessionSummary sessionToRestore)
    {
      if (!_isVolumeAdjustmentLoaded || _isRestoring)
      {
        return;
      }

      // Registration for the session's patient is checked before any state or lock is taken, so a
      // refusal leaves nothing to undo.
      if (!_workflowManager.CanPerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(new RegisterPatientPayload(sessionToRestore.PatientGuid)))
      {
        return;
      }

      _isRestoring = true;

      // This handle must be disposed once on each path. After the background task starts, only the
      // continuation's finally disposes it.
      var userInputLockHandle = _userInputController.LockWithProgress();
      // This is the requested session unless the current unsaved session is chosen instead below.
      Guid sessionGuid = sessionToRestore.Guid;

      try
      {
        // If the registration manager is null, this is treated like having no registered patient,
        // which leads to a registration request.
        var currentlyRegisteredPatient = _patientRegistrationManager?.RegisteredPatient;

        // Restore requested for session of another patient, trigger new registration request.
        if (currentlyRegisteredPatient == null || currentlyRegisteredPatient.Guid != sessionToRestore.PatientGuid)
        {
          var payload = new RegisterPatientPayload(sessionToRestore.PatientGuid);
          // The active step is remembered so it can be re-entered if the user cancels the
          // registration.
          var currentWorkflowStep = _workflowManager.ActiveWorkflowStep;
          _workflowManager.PerformWorkflowStep<PatientRegistrationWorkflowStep, RegisterPatientPayload>(payload);

          // registration canceled
          if (payload.Cancel)
          {
            _isRestoring = false;
            userInputLockHandle.Dispose();

            if (currentWorkflowStep != null && currentWorkflowStep.CanPerform())
            {
              _workflowManager.PerformWorkflowStep(currentWorkflowStep);
            }

            return;
          }
        }
        else
        {
          var currentMediaSession = _mediaSessionManager.CurrentMediaSession;
          // The current session replaces the requested one only when it is a different, unsaved
          // session that has never been persisted (MediaSessionId 0), has open workspaces, and the
          // requested session is anonymous. Example: unsaved session A has two open workspaces and
          // anonymous session B is requested, so A's guid is restored.
          bool restoreCurrentSession = currentMediaSession != null &&
                                       currentMediaSession.Guid != sessionToRestore.Guid &&
                                       !_mediaSessionManager.IsCurrentSessionSaved &&
                                       currentMediaSession.MediaSessionId == 0 &&
                                       currentMediaSession.OpenMediaWorkspaces.Any() &&
                                       sessionToRestore.IsAnonymousSession;
          if (restoreCurrentSession)
          {
            sessionGuid = currentMediaSession.Guid;
          }

          bool restoreIsCanceled;
          // Passing true opens the save dialog in Restoring mode, where the user can cancel.
          // Cancelling aborts the restore and releases the input lock.
          SaveSession(out restoreIsCanceled, true);

          if (restoreIsCanceled)
          {
            _isRestoring = false;
            userInputLockHandle.Dispose();
            return;
          }
        }

        // Begin restoration tasks.
        var restorationTask = Task.Factory.StartNew(() => _mediaSessionManager.RestoreMediaSession(sessionGuid));

        // This continuation runs whether the task succeeded or faulted. task.Result rethrows a
        // fault as an AggregateException, which the catch below unwraps.
        restorationTask.ContinueWith(task =>
          {
            try
            {
              WorkspaceRestorationResult restorationResult = task.Result;
              var restorationIssues = restorationResult.Issues;

              if (restorationIssues.Any())
              {
                // Each issue's text is followed by a blank line. For example, DeletedMedia and
                // MovedMedia give both texts one after the other. A repeated issue repeats its
                // text.
                var message = string.Empty;
                foreach (var issue in restorationIssues)
                {
                  // Concatenate the texts of the restoration issues.
                  string messageForIssue;
                  if (_restorationNotificationDictionary.TryGetValue(issue, out messageForIssue))
                  {
                    message += messageForIssue + Environment.NewLine + Environment.NewLine;
                  }
                  else
                  {
                    _logger.Warn($"Restoration issue found without user notification test, using ToString(): {issue.ToString()}");
                    message += issue.ToString() + Environment.NewLine + Environment.NewLine;
                  }
                }

                // All issues are published as one confirmation message, not one message per issue.
                _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(message));
              }

              // Show patient workspace.
              _showCurrentWorkspaceWorkflow.TryExecute();
            }
            catch (Exception ex)
            {
              // Reset locked selection on unexpected exception in restore task.
              _workflowManager.PerformWorkflowStep<PatientSelectionWorkflowStep, Guid>(sessionToRestore.PatientGuid);                

              // The first inner exception is unwrapped so that a LockException thrown inside
              // RestoreMediaSession gets the lock-specific message.
              HandleUnexpectedRestorationException(ex is AggregateException ? ex.InnerException : ex);
            }
            finally
            {
              // The finally releases the flag and the input lock on every outcome of the
              // continuation, including the error path.
              _isRestoring = false;

              userInputLockHandle.Dispose();
            }
          });

        // This is a separate continuation that only runs on a fault. It logs the task's exception
        // independently of the handling in the first continuation.
        restorationTask.ContinueWith(task => _logger.Error(task.Exception), TaskContinuationOptions.OnlyOnFaulted);
      }
      catch (Exception ex)
      {
        // Reset unlocked workspace on unexpected exception in preparation of restore.
        _isRestoring = false;

        // This path is reached only for failures thrown during preparation, before the
        // continuation takes ownership of the input lock.
        userInputLockHandle.Dispose();

        HandleUnexpectedRestorationException(ex);
      }
    }

    /// <summary>
    /// Clears only the overlap guard. Any input lock handle still held is not released here.
    /// </summary>
    public void ResetRestoreSessionLock()
    {
      _isRestoring = false;
    }

    /// <summary>
    /// A LockException gets a message built from its validation state and blocking lock infos. Any
    /// other exception gets the generic partial-restore text. Both cases are logged first.
    /// </summary>
    private void HandleUnexpectedRestorationException(Exception ex)
    {
      _logger.Error("Restoring session failed: Could not create the restoration task.", ex);

      var lockException = ex as LockException;
      if (lockException != null)
      {
        var lockFailedMessage = LockerDefinitions.CreateLockFailedMessage(lockException.LockerValidationState, lockException.BlockingLockInfos);
        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(lockFailedMessage));
      }
      else
      {
        _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(BasicResources.ConfirmPartialRestoreDueToErrors));
      }
    }

    /// <summary>
    /// Returns without action when there is no current session, no registered patient, the session
    /// is already saved, or no workspaces are open. An anonymous session is saved without asking.
    /// cancelRestore is set to true only when the user cancels in the dialog.
    /// </summary>
    private void SaveSession(out bool cancelRestore, bool cancelRestoreAvailable = false)
    {
      var currentMediaSessionModel = _mediaSessionManager.CurrentMediaSession;
      var currentPatient = _patientRegistrationManager.RegisteredPatient;
      cancelRestore = false;

      if (currentMediaSessionModel == null)
      {
        // Nothing to do...
        return;
      }

      if (currentPatient == null)
      {
        return;
      }

      if (_mediaSessionManager.IsCurrentSessionSaved)
      {
        return;
      }

      if (!currentMediaSessionModel.OpenMediaWorkspaces.Any())
      {
        return;
      }

      if (currentMediaSessionModel.IsAnonymous)
      {
        _mediaSessionManager.SaveCurrentMediaSession();
        // The saved state has changed, so WPF is asked to re-evaluate CanExecute for its commands.
        CommandManager.InvalidateRequerySuggested();
        return;
      }

      // Die Sitzung ist noch nicht gespeichert... Fragen, ob der Nutzer speichern will.
      var saveSessionInteraction = _saveSessionInteractionHandler.AskForSave(cancelRestoreAvailable ? SaveSessionDialogMode.Restoring: SaveSessionDialogMode.Closing, currentPatient.Guid, currentMediaSessionModel.Title, false);
      // A null interaction is treated as no decision, so nothing is saved and the restore goes on.
      if (saveSessionInteraction == null)
      {
        return;
      }

      if (saveSessionInteraction.CancelRequest)
      {
        cancelRestore = true;
        // Stop restoring
        CommandManager.InvalidateRequerySuggested();
        return;
      }

      // The user declined to save, so the unsaved session is left as it is and the restore
      // continues.
      if (!saveSessionInteraction.SaveRequest)
      {
        // Nothing to do...
        return;
      }

      // Saves under the title from the dialog, passing on the dialog's OverwriteExisting choice.
      _mediaSessionManager.SaveCurrentMediaSessionAs(saveSessionInteraction.Title, saveSessionInteraction.OverwriteExisting);
      CommandManager.InvalidateRequerySuggested();
    }

    private void HandleModuleInitializationServiceModuleInitializationReady(object sender, InitializationReadyEventArgs args)
    {
      // The module name is compared to the same literal used in the constructor. The handler
      // unsubscribes after the first match, so the flag is only ever set to true.
      if (args.ModuleName == "VolumeAdjustment")
      {
        _isVolumeAdjustmentLoaded = true;
        _moduleInitializationService.ModuleInitializationReady -= HandleModuleInitializationServiceModuleInitializationReady;
      }
    }
  }
}
