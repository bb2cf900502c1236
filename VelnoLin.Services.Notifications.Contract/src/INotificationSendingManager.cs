using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Publishes notifications. Requests made before <see cref="Initialize"/> are queued.
    /// </summary>
    public interface INotificationSendingManager : IDisposable
    {
        void Initialize();

        Task PublishNotificationAsync(PublishNotificationRequest request, CancellationToken cancellationToken = default);

        void PublishNotification(PublishNotificationRequest request);

        Guid ClientGuid { get; }

        string ServerAddressId { get; }
    }
}
