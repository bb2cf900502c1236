using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Services.Notifications.Contract
{
    /// <summary>
    /// The subscriptions a subscription request created; hand it back to unsubscribe.
    /// </summary>
    public class NotificationSubscriptionResponse
    {
        public NotificationSubscriptionResponse(NotificationContext context, IEnumerable<SubscriptionResponseItem> subscriptions)
        {
            Context = context;
            Subscriptions = (subscriptions ?? Enumerable.Empty<SubscriptionResponseItem>()).ToList().AsReadOnly();
        }

        public NotificationContext Context { get; }

        public IReadOnlyList<SubscriptionResponseItem> Subscriptions { get; }
    }

    /// <summary>
    /// One subscription: the notification type it is registered under and its id.
    /// </summary>
    public class SubscriptionResponseItem
    {
        public SubscriptionResponseItem(Type subscriptionType, Guid id)
        {
            SubscriptionType = subscriptionType;
            Id = id;
        }

        public Type SubscriptionType { get; }

        public Guid Id { get; }
    }
}
