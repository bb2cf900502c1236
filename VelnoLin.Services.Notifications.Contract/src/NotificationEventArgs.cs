using System;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Hands a received notification to a subscriber, with the category it was sent with.
    /// </summary>
    public class NotificationEventArgs<TDto, TCategory> : EventArgs
        where TDto : class, INotification
    {
        public NotificationEventArgs(TDto notificationDto, TCategory category, Guid? trackingId, Guid? patientGuid, string clientIdSender)
        {
            NotificationDto = notificationDto;
            Category = category;
            TrackingId = trackingId;
            PatientGuid = patientGuid;
            ClientIdSender = clientIdSender;
        }

        public TDto NotificationDto { get; }

        public TCategory Category { get; }

        public Guid? TrackingId { get; }

        /// <summary>
        /// The patient the subscription was made for; null for a subscription for all patients.
        /// </summary>
        public Guid? PatientGuid { get; }

        public string ClientIdSender { get; }
    }
}
