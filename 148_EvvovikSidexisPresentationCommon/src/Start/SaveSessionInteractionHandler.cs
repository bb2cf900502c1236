using System;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Contracts.Dialog;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Sidexis.Presentation.Common.PatientSession
{
    /// <summary>
    /// Asks the user whether and under which title the current session of a patient is saved, in the modal
    /// <see cref="SaveSessionUserDialog"/>. Closing the dialog without a choice counts as its cancel button.
    /// </summary>
    public class SaveSessionInteractionHandler : ISaveSessionInteractionHandler
    {
        private readonly IDialogService _dialogService;
        private readonly IMediaSessionManager _mediaSessionManager;

        public SaveSessionInteractionHandler(IDialogService dialogService, IMediaSessionManager mediaSessionManager)
        {
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _mediaSessionManager = mediaSessionManager ?? throw new ArgumentNullException(nameof(mediaSessionManager));
        }

        /// <summary>
        /// Offers the current session's title.
        /// </summary>
        public SaveSessionDialogResult AskForSave(SaveSessionDialogMode dialogMode, Guid patientGuid)
        {
            return AskForSave(dialogMode, patientGuid, _mediaSessionManager.CurrentMediaSession?.Title, false);
        }

        public SaveSessionDialogResult AskForSave(SaveSessionDialogMode dialogMode, Guid patientGuid, string originalTitle, bool isSaveAs)
        {
            // The dialog is a control, so it is built and shown on the UI thread; callers on other threads wait.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                return dispatcher.Invoke(() => Ask(dialogMode, patientGuid, originalTitle, isSaveAs));
            }

            return Ask(dialogMode, patientGuid, originalTitle, isSaveAs);
        }

        private SaveSessionDialogResult Ask(SaveSessionDialogMode dialogMode, Guid patientGuid, string originalTitle, bool isSaveAs)
        {
            var currentSession = _mediaSessionManager.CurrentMediaSession;
            var currentSessionTitle = currentSession?.Title;

            // The sessions stored when the dialog opens serve the check while typing; the check before saving asks
            // the store again, as another station may have saved a session under the title meanwhile.
            var storedSessions = _mediaSessionManager.GetSessionsForPatient(patientGuid).ToList();
            Func<string, bool> preCheckIsSessionTitleUnique = title => IsTitleUnique(storedSessions, title, currentSession);
            Func<string, bool> isSessionTitleUnique = title => IsTitleUnique(_mediaSessionManager.GetSessionsForPatient(patientGuid).ToList(), title, currentSession);

            // The current session counts as saved by another station while that station holds it (write or
            // exclusive lock) under its current title.
            Func<bool> isSessionSavedByOtherStation = () =>
                !string.IsNullOrEmpty(currentSessionTitle)
                && _mediaSessionManager.IsSessionExclusivelyOrWriteLockedOnAnotherStation(patientGuid, currentSessionTitle);
            Func<string, bool> isSessionLockedOnAnotherStation = title =>
                !string.IsNullOrWhiteSpace(title) && _mediaSessionManager.IsSessionExclusivelyOrWriteLockedOnAnotherStation(patientGuid, title);

            var view = new SaveSessionUserDialog(dialogMode, originalTitle, currentSessionTitle, isSaveAs,
                preCheckIsSessionTitleUnique, isSessionTitleUnique, isSessionSavedByOtherStation, isSessionLockedOnAnotherStation);
            var dialog = _dialogService.CreateModalDialog(view, Evvovik.Sidexis.Common.Resources.Properties.Resources.Title_Session);
            view.SetCloseDialogAction(dialog.Close);
            dialog.Show();

            return view.Result ?? new SaveSessionDialogResult(false, false, null);
        }

        /// <summary>
        /// No stored session but the current one has the title (compared as the user sees it, ignoring case and
        /// surrounding blanks).
        /// </summary>
        private static bool IsTitleUnique(System.Collections.Generic.IEnumerable<VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence.MediaSessionSummary> sessions,
            string title, IMediaSessionModel currentSession)
        {
            var wanted = (title ?? string.Empty).Trim();
            return !sessions.Any(s => (currentSession == null || s.Guid != currentSession.Guid)
                                      && string.Equals((s.Title ?? string.Empty).Trim(), wanted, StringComparison.OrdinalIgnoreCase));
        }
    }
}
