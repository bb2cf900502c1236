/*
 * Holds the media sessions of the current patient in an observable collection, rebuilt on each
 * UpdateSessions call from the session manager's sessions for that patient, ordered oldest
 * modification first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Evvovik.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;

namespace Evvovik.Business.MediaManagement
{
    internal sealed class SessionGalleryModel : ISessionGalleryModel
    {
        /// <summary>
        /// One instance for the model's lifetime, cleared and refilled rather than replaced.
        /// </summary>
        public ObservableCollection<MediaSessionSummary> Sessions { get; } = new ObservableCollection<MediaSessionSummary>();
        private IPatientManager _patientManager;
        private IMediaSessionManager _mediaSessionManager;

        public SessionGalleryModel(IMediaSessionManager mediaSessionManager, IPatientManager patientManager)
        {
            _mediaSessionManager = mediaSessionManager;
            _patientManager = patientManager;
        }

        public void UpdateSessions()
        {
            Sessions.Clear();
            Sessions.AddRangeUnique(GetMediaSessionsForCurrentPatient());
        }

        private List<MediaSessionSummary> GetMediaSessionsForCurrentPatient()
        {
            var currentPatient = _patientManager.CurrentPatientModel;
            if (currentPatient is null)
            {
                // With no current patient, UpdateSessions leaves Sessions empty.
                return new List<MediaSessionSummary>();
            }
            var patientMediaSessions = _mediaSessionManager.GetSessionsForPatient(currentPatient.Guid);

            // Ascending LastModified, so the most recently changed session comes last.
            return patientMediaSessions.OrderBy(sessionSummary => sessionSummary.LastModified).ToList();
        }
    }
}
