using System;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Subscribes callbacks to notifications received from the notification system.
    /// </summary>
    public interface INotificationReceivingManager : IDisposable
    {
        Task InitializeAsync(CancellationToken cancellationToken = default);

        string ClientId { get; }

        NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
            where TDto : class, INotification;

        Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
            where TDto : class, INotification;

        void UnsubscribeFromNotificationType(NotificationSubscriptionResponse subscription);

        /// <summary>
        /// Drops the connector's subscriptions; they are made again on the next reconnect.
        /// </summary>
        Task UnbindSubscriptionsAsync(CancellationToken cancellationToken);
    }
}
