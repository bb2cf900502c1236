using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Media
{
    /// <summary>
    /// Designed to transport the session persistence has changed <see cref="INotification"/>
    /// </summary>
    [NotificationContextClass(NotificationContext.Otto)]
    public class MediaSessionsPersistenceChangedNotification : INotification
    {
        #region Fields

        private Guid patientGuid;
        private Guid sessionGuid;
        private string sendingStationName;
        private bool affectsAvailableFunctionality;
        private DateTime? creationTimeStamp;

        #endregion

        /// <summary>
        /// Creates an instance of type <see cref="MediaSessionsPersistenceChangedNotification"/>
        /// </summary>
        /// <param name="patientGuid">Patient <see cref="Guid"/></param>
        /// <param name="sessionGuid">Session <see cref="Guid"/></param>
        /// <param name="sendingStationName">Name of the sending station</param>
        /// <param name="affectsAvailableFunctionality">Whether available functionality is affected</param>
        public MediaSessionsPersistenceChangedNotification(Guid patientGuid, Guid sessionGuid, string sendingStationName, bool affectsAvailableFunctionality)
        {
            this.PatientGuid = patientGuid;
            this.SessionGuid = sessionGuid;
            // The station name is stored as given, so null or an empty string passes through
            // unchanged.
            this.SendingStationName = sendingStationName;
            // This flag tells receivers whether any persisted available-functionality bit changed;
            // false means only the stored session media changed.
            this.AffectsAvailableFunctionality = affectsAvailableFunctionality;

            // Taken last, in local time rather than UTC; the public setter allows a caller or
            // deserializer to replace it.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Patient <see cref="Guid"/>
        /// </summary>
        public Guid PatientGuid
        {
            get => patientGuid;
            set
            {
                // Skips an equal write; no notification or event is tied to the change.
                if (value == patientGuid) return;
                patientGuid = value;
            }
        }

        /// <summary>
        /// Session <see cref="Guid"/>
        /// </summary>
        public Guid SessionGuid
        {
            get => sessionGuid;
            set
            {
                if (value == sessionGuid) return;
                sessionGuid = value;
            }
        }

        /// <summary>
        /// Sending stations name
        /// </summary>
        public string SendingStationName
        {
            get => sendingStationName;
            set
            {
                // String equality here compares by value, so assigning an equal string with a
                // different reference is also skipped; null equals null.
                if (value == sendingStationName) return;
                sendingStationName = value;
            }
        }

        /// <summary>
        /// The state of any of the persisted available functionality bits changes?
        /// </summary>
        public bool AffectsAvailableFunctionality
        {
            get => affectsAvailableFunctionality;
            set
            {
                // A bool has only two states, so this check only avoids rewriting the same value.
                if (value == affectsAvailableFunctionality) return;
                affectsAvailableFunctionality = value;
            }
        }

        /// <summary>
        /// Version 
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Timestamp when the notification was created
        /// </summary>
        public DateTime? CreationTimeStamp { get => creationTimeStamp; set => creationTimeStamp = value; }
    }
}
