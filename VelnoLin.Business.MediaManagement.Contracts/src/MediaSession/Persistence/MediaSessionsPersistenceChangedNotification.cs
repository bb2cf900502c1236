using System;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence
{
    /// <summary>
    /// Sent when a stored media session of a patient was saved or changed, on this or another station.
    /// </summary>
    [Serializable]
    public class MediaSessionsPersistenceChangedNotification
    {
        public MediaSessionsPersistenceChangedNotification(Guid patientGuid, Guid sessionGuid, string clientName, bool affectsAvailableFunctionality)
        {
            PatientGuid = patientGuid;
            SessionGuid = sessionGuid;
            ClientName = clientName;
            AffectsAvailableFunctionality = affectsAvailableFunctionality;
        }

        public Guid PatientGuid { get; }

        public Guid SessionGuid { get; }

        /// <summary>
        /// The machine name of the station that changed the session.
        /// </summary>
        public string ClientName { get; }

        /// <summary>
        /// False when only the stored media of the session changed.
        /// </summary>
        public bool AffectsAvailableFunctionality { get; }
    }
}
