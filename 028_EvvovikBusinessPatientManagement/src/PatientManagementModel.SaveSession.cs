using System.Linq;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;

namespace Evvovik.Business.PatientManagement
{
    public sealed partial class PatientManagementModel
    {
        /// <summary>
        /// Saves the media session of the registered patient before it is logged out. Nothing is
        /// asked when there is no session, no registered patient, the session is saved already or
        /// has no open workspace; an anonymous session is saved without asking. Otherwise the user
        /// is asked; <paramref name="cancelRestore"/> is true only when the user chose Cancel,
        /// which <paramref name="cancelRestoreAvailable"/> offers.
        /// </summary>
        private void SaveSession(out bool cancelRestore, bool cancelRestoreAvailable = false)
        {
            cancelRestore = false;

            var currentSession = _mediaSessionManager.CurrentMediaSession;
            var currentPatient = _patientManager.CurrentPatientModel;

            if (currentSession == null || currentPatient == null || _mediaSessionManager.IsCurrentSessionSaved)
            {
                return;
            }

            if (!currentSession.OpenMediaWorkspaces.Any())
            {
                return;
            }

            if (currentSession.IsAnonymous)
            {
                _mediaSessionManager.SaveCurrentMediaSession();
                return;
            }

            var result = _saveSessionInteractionHandler.AskForSave(
                cancelRestoreAvailable ? SaveSessionDialogMode.Restore : SaveSessionDialogMode.SaveDiscard,
                currentPatient.Guid, currentSession.Title, false);

            // No answer counts as neither cancel nor save: the session is then closed unsaved.
            if (result?.CancelRequest == true)
            {
                cancelRestore = true;
                return;
            }

            if (result?.SaveRequest != true)
            {
                return;
            }

            _mediaSessionManager.SaveCurrentMediaSessionAs(result.Title, result.OverwriteExisting);
        }
    }
}
