using System;
using System.Linq;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Data.Notifications.Dto.V1.Media
{
    /// <summary>
    /// Represents a <see cref="INotification"/> informing about media movement between patients
    /// </summary>
    [NotificationContextClass(NotificationContext.Otto)]
    public sealed class MediaMovedNotification : INotification
    {
        private Guid previousPatient;
        private Guid newPatient;
        private System.Collections.Generic.IReadOnlyList<Guid> mediaBaseGuids;
        private DateTime? creationTimeStamp;

        /// <summary>
        /// Initializes the new instance <see cref="MediaMovedNotification"/>
        /// </summary>
        /// <param name="previousPatient">Patient <see cref="Guid"/></param>
        /// <param name="newPatient">Patient <see cref="Guid"/></param>
        /// <param name="mediaBaseGuids">Media <see cref="Guid"/></param>
        public MediaMovedNotification(Guid previousPatient, Guid newPatient, System.Collections.Generic.IList<Guid> mediaBaseGuids)
        {
            this.PreviousPatient = previousPatient;
            this.NewPatient = newPatient;
            // Guid.Empty entries are dropped and the rest copied into a new list, so later changes
            // to the caller's list do not reach the notification. For example, three input entries
            // with one Guid.Empty give a list of two. A null argument throws ArgumentNullException
            // from Where.
            this.MediaBaseGuids = mediaBaseGuids.Where(guid => guid != Guid.Empty).ToList();

            // Local time, set after the media list is filtered; callers can overwrite it through
            // the public setter.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Previous patient <see cref="Guid"/>
        /// </summary>
        public Guid PreviousPatient
        {
            get => previousPatient;
            set
            {
                // Skips a write of an equal value; no other effect is tied to it.
                if (value == previousPatient) return;
                previousPatient = value;
            }
        }

        /// <summary>
        /// New patient <see cref="Guid"/>
        /// </summary>
        public Guid NewPatient
        {
            get => newPatient;
            set
            {
                if (value == newPatient) return;
                newPatient = value;
            }
        }

        /// <summary>
        /// Moved media <see cref="Guid"/>s
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<Guid> MediaBaseGuids
        {
            get => mediaBaseGuids;
            // Unlike the constructor, this setter keeps the assigned list as is, including
            // Guid.Empty entries or null.
            set => mediaBaseGuids = value;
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
