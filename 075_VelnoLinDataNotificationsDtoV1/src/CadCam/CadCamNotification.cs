namespace VelnoLin.Data.Notifications.Dto.V1.CadCam
{
    using System;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Used to notify about cad cam events.
    /// </summary>
    [NotificationContextClass(NotificationContext.ClientDispatch)]
    public class CadCamNotification : INotification
    {
        /// <summary>
        /// Gets or sets the id of the related cad cam case.
        /// </summary>
        public Guid? CaseId { get; set; }

        /// <summary>
        /// Gets or sets the event id as defined in <see cref="NotificationEnums.CadCamEventNotificationType"/>.
        /// </summary>
        public string Event { get; set; }

        /// <summary>
        /// Gets or sets the patient id of the related cad cam case.
        /// </summary>
        public string PatientId { get; set; }

        /// <summary>
        /// Gets or sets the workflow id of the related cad cam case.
        /// </summary>
        public Guid? WorkflowId { get; set; }

        /// <inheritdoc/>
        public int Version => 1;
        
        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; } = DateTime.Now;
    }
}
