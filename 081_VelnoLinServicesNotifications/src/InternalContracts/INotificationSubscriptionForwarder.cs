/*
 * Declares how subscription requests are forwarded, filtered by notification type, category list
 * and patient identifier list, each list paired with an all-inclusive flag. Received notifications
 * surface through a single event.
 */
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications.InternalContracts
{
    public interface INotificationSubscriptionForwarder
    {
        /// <summary>
        /// Its signature matches the callback type taken by
        /// IReceivingConnector.SubscribeForNotifications, so the two can be wired together.
        /// </summary>
        event Action<string, INotification, Guid?, NotificationScopeSelection?, string> MessageReceived;

        Task SubscribeAsync(
            NotificationContext context,
            Type subscriptionType,
            IEnumerable<string> categories,
            bool allCategories,
            IEnumerable<Guid> patientGuids,
            bool allPatients,
            CancellationToken cancellationToken
        );

        /// <summary>
        /// Blocking counterpart of SubscribeAsync with identical parameters except the cancellation
        /// token.
        /// </summary>
        void Subscribe(NotificationContext context, Type subscriptionType, IEnumerable<string> categories, bool allCategories, IEnumerable<Guid> patientGuids, bool allPatients);

        /// <summary>
        /// Clears the subscription information in the ConnectionSubscription. 
        /// MessageReceived is not cleared
        /// </summary>
        void ClearConnectionSubscriptionsLocked();
    }
}
