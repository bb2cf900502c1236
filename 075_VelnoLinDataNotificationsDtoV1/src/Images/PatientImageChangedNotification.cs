namespace VelnoLin.Data.Notifications.Dto.V1.Images
{
    using System;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Notifies the consumers about changed images of a patient.
    /// </summary>
    [NotificationContextClass(NotificationContext.ClientDispatch)]
    public class PatientImageChangedNotification : INotification
    {
        /// <summary>
        /// The patient's guid whose images were changed
        /// </summary>
        public Guid PatientGuid { get; set; }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; } = DateTime.Now;
    }
}
