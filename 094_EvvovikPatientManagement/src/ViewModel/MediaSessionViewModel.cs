/*
 * Holds the display values of one media session for a patient and exposes a command that restores
 * it. Initialize fills every value, and RestoreSessionCommand asks the patient management model
 * whether restoring is allowed, then restores through the UI interaction service's
 * ExecuteProtected. Only Patient raises change notifications, so Initialize should run before a
 * view binds to the other values.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.PatientManagement.Model;
using Evvovik.PatientManagement.Resources;

namespace Evvovik.PatientManagement.ViewModel
{
    public class MediaSessionViewModel : INotifyPropertyChanged
    {
        private readonly PatientManagementModel _patientManagementModel;
        private readonly PatientManagementUiInteractionService _uiInteractionService;

        private IPatientModel? _patient;
        public event PropertyChangedEventHandler? PropertyChanged;

        public IOwsUICommand RestoreSessionCommand { get; }

        public IPatientModel? Patient
        {
            get => _patient;
            set
            {
                // Equals skips the notification when the same patient, or null again, is assigned.
                if (Equals(value, _patient)) return;
                _patient = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stays null until Initialize runs, and is passed as-is to the model's check and restore.
        /// </summary>
        public MediaSessionSummary? MediaSession { get; private set; }

        public ImageSource? PreviewImage { get; private set; }

        public string? MediaSessionName { get; private set; }
        public string? MediaSessionDate { get; private set; }
        public string? MediaSessionTooltip { get; private set; }

        public MediaSessionViewModel(PatientManagementModel patientManagementModel, PatientManagementUiInteractionService uiInteractionService)
        {
            _uiInteractionService = uiInteractionService;
            _patientManagementModel = patientManagementModel;
            // CanRestoreSession supplies the command's enabled state, and OnRestoreSession runs
            // when it executes.
            RestoreSessionCommand = new OwsUICommand(OnRestoreSession, CanRestoreSession);
        }

        public void Initialize(IPatientModel? patient, MediaSessionSummary session, string? sessionDate, string? sessionName, string? sessionToolTip, BitmapImage? previewImage)
        {
            Patient = patient;
            MediaSession = session;
            MediaSessionDate = sessionDate;
            MediaSessionName = sessionName;
            MediaSessionTooltip = sessionToolTip;
            PreviewImage = previewImage;
        }

        /// <summary>
        /// The reason the model returns through its out parameter is discarded, and param is not
        /// used.
        /// </summary>
        public bool CanRestoreSession(object param)
        {
            // Check if the passed session is allowed to restore
            return _patientManagementModel.CanRestoreSession(Patient, MediaSession, out _);
        }

        public void OnRestoreSession(object param)
        {
            // Patient and MediaSession are read at execution, and Patient is also handed to
            // ExecuteProtected.
            _uiInteractionService.ExecuteProtected(() => _patientManagementModel.RestoreSession(Patient, MediaSession), Patient);
        }

        private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // CallerMemberName fills propertyName with the caller's name, for example "Patient"
            // from its setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
