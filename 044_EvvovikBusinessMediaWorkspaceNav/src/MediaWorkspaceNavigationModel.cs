/*
 * Saves the current media session of the current patient, either in place or through a Save As
 * dialog. Saves are serialized under a lock, and listeners and command state are notified only
 * when a save actually happened.
 */
using System;
using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.MediaWorkspaceNavigation.Resources.Properties;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Tools;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
  /// <summary>
  /// This class provides access to commands like save session as.
  /// </summary>
  public sealed class MediaWorkspaceNavigationModel : IMediaWorkspaceNavigationModel
  {
    #region Fields

    /// <summary>
    /// Static, so saves are serialized across every instance of this class, not just per object.
    /// </summary>
    private static readonly object _staticLock = new object();

    private readonly IMediaSessionManager       _mediaSessionManager;
    private readonly IPatientManager            _patientManager;
    private readonly ISaveSessionInteractionHandler _saveSessionInteractionHandler;

    #endregion

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="MediaWorkspaceNavigationModel"/> class.
    /// </summary>
    public MediaWorkspaceNavigationModel(IMediaSessionManager mediaSessionManager, IPatientManager patientManager, ISaveSessionInteractionHandler saveSessionInteractionHandler)
    {
      _mediaSessionManager = mediaSessionManager;
      _patientManager = patientManager;
      _saveSessionInteractionHandler = saveSessionInteractionHandler;
    }
    #endregion

    #region MediaWorkspaceNavigationModel Members
    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check when nobody
    /// subscribes.
    /// </summary>
    public event Action CurrentSessionSaved = ()=> { };

    public void TrySaveCurrentSession(bool askOnlyIfNotExists)
    {
      var saved = false;
      
      lock (_staticLock)
      {
        var session = _mediaSessionManager.CurrentMediaSession;
        var patientModel = _patientManager.CurrentPatientModel;

        // In-place save only when asked to avoid prompting and the patient already has a
        // non-anonymous session with this Guid; with askOnlyIfNotExists false the dialog always
        // appears.
        if (askOnlyIfNotExists && _mediaSessionManager.GetSessionsForPatient(patientModel.Guid).Any(sessionSummary => !sessionSummary.IsAnonymousSession && sessionSummary.Guid.Equals(session.Guid)))
        {
          _mediaSessionManager.SaveCurrentMediaSession();
          this.CurrentSessionSaved();
          saved = true;
        }
        else
        {
          var title = session.Title;

          // An untitled session gets a default title of the session resource text plus the current
          // time in brackets.
          if (string.IsNullOrEmpty(title))
            title = Resources.Title_Session + @" [" + DateTime.Now.ToLongTimeString() + @"]";

          var result = _saveSessionInteractionHandler.AskForSave(SaveSessionDialogMode.SaveAs, patientModel.Guid, title, false);

          // A null result or a declined request leaves saved false, so nothing is raised or
          // invalidated.
          if (result != null && result.SaveRequest)
          {
            _mediaSessionManager.SaveCurrentMediaSessionAs(result.Title, result.OverwriteExisting);
            CurrentSessionSaved();
            saved = true;
          }
        }
      }

      // The commands need to be re-evaluated because of the changes in the media session.
      if(saved)
        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
    }

    #endregion
  }
}
