using System;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.NotificationService
{
    /// <summary>
    /// <see cref="INotificationSender"/> of the application: publishes each notification to all clients
    /// through the application's <see cref="INotificationSendingManager"/>, wrapped in a
    /// <see cref="LegacyNotificationEnvelope"/>; <see cref="NotificationReceiver"/> unwraps it.
    /// </summary>
    public class NotificationSender : INotificationSender
    {
        private readonly INotificationSendingManager _sendingManager;

        public NotificationSender(INotificationSendingManager sendingManager)
        {
            _sendingManager = sendingManager ?? throw new ArgumentNullException(nameof(sendingManager));
        }

        /// <summary>The client id of the sending manager.</summary>
        public Guid ClientGuid => _sendingManager.ClientGuid;

        public void Inform(object notification)
        {
            if (notification == null)
            {
                throw new ArgumentNullException(nameof(notification));
            }

            var envelope = new LegacyNotificationEnvelope(notification, ClientGuid);
            _sendingManager.PublishNotification(new PublishNotificationRequest(NotificationContext.UseCase, envelope));
        }
    }
}
