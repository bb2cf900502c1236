using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// Keeps the registered notification types, migrators and subscriptions of a client, and hands
    /// received notifications to the matching subscribers.
    /// </summary>
    public interface INotificationRegistry
    {
        IEnumerable<Type> RegisteredNotificationTypes { get; }

        int SubscriptionCount { get; }

        int RegisterNotificationType(TypeRegistrationRequest registrationRequest);

        int RegisterNotificationType(Type type);

        void RegisterMigrator(IMigrator migrator);

        int UnregisterNotificationType(Type type);

        int UnregisterNotificationType(Type type, NotificationContext context);

        void UnregisterMigrator(IMigrator migrator);

        bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType);

        bool IsNotificationTypeRegistered(Type notificationType);

        IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType);

        void ClearRegistrations();

        void ClearSubscriptions();

        NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
            where TDto : class, INotification;

        Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
            where TDto : class, INotification;

        void UnsubscribeFromNotificationType(NotificationSubscriptionResponse unsubscriptionRequest);

        IEnumerable<Type> DiscoverAvailableNotificationTypes();

        IEnumerable<IMigrator> DiscoverMigrators();

        IEnumerable<Type> ProbeNotificationTypes(string filePath);

        /// <summary>
        /// Hands a received notification to the subscribers of its type.
        /// </summary>
        void ProcessMessage(object sender, string category, INotification message, Guid? trackingId, string clientIdSender);

        /// <summary>
        /// Reports every current subscription to the subscription change handler again.
        /// </summary>
        Task FireSubscriptionChangedAsync(CancellationToken cancellationToken);
    }
}
