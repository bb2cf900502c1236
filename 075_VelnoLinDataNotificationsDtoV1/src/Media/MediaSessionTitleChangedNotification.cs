using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Media
{
    /// <summary>
    /// Dto containing the data for <see cref="INotification"/> for Title changes in media sessions
    /// </summary>
    [NotificationContextClass(NotificationContext.Otto)]
    public class MediaSessionTitleChangedNotification : INotification
    {
        private string sendingStationName;
        /// <summary>
        /// Patient <see cref="Guid"/>
        /// </summary>
        private Guid patientGuid;
        /// <summary>
        /// Session <see cref="Guid"/>
        /// </summary>
        private Guid sessionGuid;
        /// <summary>
        /// The sessions new title
        /// </summary>
        private string newSessionTitle;
        private DateTime? creationTimeStamp;

        /// <summary>
        /// Creates an instance of <see cref="MediaSessionTitleChangedNotification"/>
        /// </summary>
        /// <param name="sendingStationName">Name of the sending station</param>
        /// <param name="patientGuid">Patient <see cref="Guid"/></param>
        /// <param name="sessionGuid">Session <see cref="Guid"/></param>
        /// <param name="newSessionTitle">New title</param>
        public MediaSessionTitleChangedNotification(string sendingStationName, Guid patientGuid, Guid sessionGuid, string newSessionTitle)
        {
            // The constructor takes the station name first, unlike the persistence notification,
            // where patient and session come first; keep the argument order in mind when switching
            // between the two.
            this.SendingStationName = sendingStationName;
            this.PatientGuid = patientGuid;
            this.SessionGuid = sessionGuid;
            // The title is stored as given; null or an empty title is not rejected.
            this.NewSessionTitle = newSessionTitle;

            // Local time, taken after all fields are set; it can be replaced through the public
            // setter.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Name of the station sending the notification
        /// </summary>
        public string SendingStationName
        {
            get => sendingStationName;
            set
            {
                // Value comparison of strings, so an equal title or name is not rewritten; null
                // compared with null is equal.
                if (value == sendingStationName) return;
                sendingStationName = value;
            }
        }

        /// <summary>
        /// Patient <see cref="Guid"/>
        /// </summary>
        public Guid PatientGuid
        {
            get => patientGuid;
            set
            {
                // Skips an equal write only; Guid.Empty is accepted.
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
        /// The sessions new title
        /// </summary>
        public string NewSessionTitle
        {
            get => newSessionTitle;
            set
            {
                if (value == newSessionTitle) return;
                newSessionTitle = value;
            }
        }

        /// <summary>
        /// Version number <see cref="int"/> of the data contract <see cref="INotification"/>
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Timestamp when the notification was created
        /// </summary>
        public DateTime? CreationTimeStamp { get => creationTimeStamp; set => creationTimeStamp = value; }
    }
}
