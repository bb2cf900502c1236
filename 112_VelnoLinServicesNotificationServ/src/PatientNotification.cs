namespace VelnoLin.Services.NotificationService.Contracts
{
    using System;
    using VelnoLin.Data.Dto;

    /// <summary>
    /// What happened to the patient a <see cref="PatientNotification"/> names.
    /// </summary>
    public enum NotificationAction
    {
        /// <summary>The patient was erased for good (not only marked deleted).</summary>
        Erase
    }

    /// <summary>
    /// Sent through <see cref="INotificationSender.Inform"/> to all clients when a patient record
    /// changed in a way they must follow, e.g. when the raw data eraser removed it for good.
    /// </summary>
    [Serializable]
    public class PatientNotification
    {
        /// <param name="patient">The patient concerned.</param>
        /// <param name="action">What happened to the patient.</param>
        public PatientNotification(PatientDto patient, NotificationAction action)
        {
            Patient = patient ?? throw new ArgumentNullException(nameof(patient));
            Action = action;
        }

        public PatientDto Patient { get; }

        public NotificationAction Action { get; }

        public override string ToString() => $"{Action} of patient {Patient.Guid}";
    }
}
