using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Publishes notifications. Requests made before <see cref="Initialize"/> are queued.
    /// </summary>
    public interface INotificationSendingManager
    {
        void Initialize();

        Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken);

        void PublishNotification(PublishNotificationRequest request);

        Guid ClientGuid { get; }

        string ServerAddressId { get; }
    }
}
