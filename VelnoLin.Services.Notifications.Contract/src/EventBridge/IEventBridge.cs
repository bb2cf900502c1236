using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract.EventBridge
{
    /// <summary>
    /// Builds the subscription request for a patient selection (null for all patients).
    /// </summary>
    public delegate NotificationSubscriptionRequest<TNotification, TCategory> NotificationSubscriptionRequestFactory<TNotification, TCategory>(Guid? patientSelectionGuid)
        where TNotification : class, INotification;

    /// <summary>
    /// Mediates between application events and notification subscriptions.
    /// </summary>
    public interface IEventBridge
    {
        Task StartAsync(CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);

        void Start();

        void Stop();
    }
}
