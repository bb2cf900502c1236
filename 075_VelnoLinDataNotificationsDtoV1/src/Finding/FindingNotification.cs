namespace VelnoLin.Data.Notifications.Dto.V1.Finding
{
    using System;
    using VelnoLin.Data.Dto;
    using VelnoLin.Services.Notifications.Contract;

    /// <summary>
    /// Notifies the consumers about changes, creations or selections of <see cref="FindingDto"/>s.
    /// </summary>
    [NotificationContextClass(NotificationContext.ServerDispatch)]
    public class FindingNotification : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FindingNotification"/> class.
        /// </summary>
        /// <param name="dto">The affected dto.</param>
        /// <param name="patientGuid">The patient guid of the patient the dto is related to.</param>
        public FindingNotification(FindingDto dto, Guid? patientGuid)
        {
            // Dto is stored as given without a null check, and PatientGuid may be null, so
            // consumers must handle both being absent.
            this.Dto = dto;
            this.PatientGuid = patientGuid;
            // Local time, not UTC; the value is set once per construction and can be overwritten
            // through the public setter.
            this.CreationTimeStamp = DateTime.Now;
        }

        /// <summary>
        /// Gets the affected dto.
        /// </summary>
        public FindingDto Dto { get; set; }

        /// <summary>
        /// Gets the patient guid of the patient the dto is related to.
        /// </summary>
        public Guid? PatientGuid { get; set; }

        /// <inheritdoc/>
        public int Version => 1;

        /// <inheritdoc/>
        public DateTime? CreationTimeStamp { get; set; }
    }
}
