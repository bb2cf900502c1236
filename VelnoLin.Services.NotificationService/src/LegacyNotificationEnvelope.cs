using System;
using Newtonsoft.Json;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.NotificationService
{
    /// <summary>
    /// Carries a notification of any class (the notifications given to
    /// <see cref="Contracts.INotificationSender.Inform"/>) through the notification system, which only
    /// transports <see cref="INotification"/> types: the notification travels as its type name and its
    /// JSON text, and every client opens it again for the callbacks registered for that type.
    /// </summary>
    [Serializable]
    [NotificationContextClass(NotificationContext.UseCase)]
    public class LegacyNotificationEnvelope : INotification
    {
        public LegacyNotificationEnvelope()
        {
        }

        public LegacyNotificationEnvelope(object notification, Guid senderClientGuid)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            var type = notification.GetType();
            PayloadType = type.AssemblyQualifiedName;
            Payload = JsonConvert.SerializeObject(notification);
            SenderClientGuid = senderClientGuid;
            CreationTimeStamp = DateTime.Now;
        }

        /// <summary>Assembly-qualified name of the carried notification's class.</summary>
        public string PayloadType { get; set; }

        /// <summary>The carried notification as JSON.</summary>
        public string Payload { get; set; }

        /// <summary>The client id of the sender that informed about the notification.</summary>
        public Guid SenderClientGuid { get; set; }

        public int Version => 1;

        public DateTime? CreationTimeStamp { get; set; }

        /// <summary>
        /// The carried notification, or null when its class is not known in this process.
        /// </summary>
        public object OpenPayload()
        {
            var type = string.IsNullOrEmpty(PayloadType) ? null : Type.GetType(PayloadType, false);
            if (type == null)
            {
                return null;
            }

            return JsonConvert.DeserializeObject(Payload ?? "null", type);
        }
    }
}
