using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Interaction;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;

namespace Evvovik.Presentation.MediaManagement
{
    public sealed partial class SessionGalleryViewModel
    {
        /// <summary>
        /// Edits of the current session's entry (its name, its changed state) decide whether the
        /// session can be saved, so WPF is made to query the commands' CanExecute again.
        /// </summary>
        private void HandleCurrentSessionPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Saves the current session under its name. The active interaction is ended first, so no
        /// half-done interaction is stored; a session that had no stored entry yet is then linked
        /// to its new entry in the gallery.
        /// </summary>
        private void PerformSaveCommand(object parameter)
        {
            if (!CanExecuteSaveCommand())
            {
                return;
            }

            var currentSessionModel = _sessionManager.CurrentMediaSession;
            (currentSessionModel?.CurrentMediaWorkspace as SidexisMediaWorkspaceBase)?.SetInteraction(new NoSpecificInteraction());

            _sessionManager.SaveCurrentMediaSession();

            if (CurrentSession.MediaSessionSummary == null && currentSessionModel != null)
            {
                CurrentSession = Sessions.FirstOrDefault(sessionSummaryDisplayViewModel => sessionSummaryDisplayViewModel.MediaSessionSummary?.Guid == currentSessionModel.Guid);
            }

            UpdateModificationState(false);
        }
    }
}
