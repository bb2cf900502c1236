using System;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Media
{
    /// <summary>
    /// Handels the data for media <see cref="INotification"/>
    /// </summary>
    [NotificationContextClass(NotificationContext.Otto)]
    public class MediaInsourcedNotification : INotification
    {
        private Guid mediaGuid;
        private Guid patientGuid;
        private DateTime? creationTimeStamp;

        /// <summary>
        /// Notification constructor
        /// </summary>
        /// <param name="rootMedia">Root media <see cref="Guid"/></param>
        /// <param name="patientGuid">Patient <see cref="Guid"/></param>
        public MediaInsourcedNotification(Guid rootMedia, Guid patientGuid)
        {
            // Both identifiers are stored as given; Guid.Empty is not rejected here.
            this.RootMedia = rootMedia;
            this.PatientGuid = patientGuid;
            
            // The timestamp is taken from the local clock, not UTC, so receivers on other stations
            // compare it in local time; a caller may overwrite it afterwards through the public
            // setter.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Root media
        /// </summary>
        public Guid RootMedia
        {
            get => mediaGuid;
            set
            {
                // The equality check only skips a redundant write; no change event is raised
                // either way, so removing it changes nothing observable.
                if (value == mediaGuid) return;
                mediaGuid = value;
            }
        }

        /// <summary>
        /// Patient GUID
        /// </summary>
        public Guid PatientGuid
        {
            get => patientGuid;
            set
            {
                if (value == patientGuid) return;
                patientGuid = value;
            }
        }

        /// <summary>
        /// Version number of the notification
        /// </summary>
        public int Version => 1;

        /// <summary>
        /// Timestamp when the notification was created
        /// </summary>
        public DateTime? CreationTimeStamp { get => creationTimeStamp; set => creationTimeStamp = value; }
    }
}
