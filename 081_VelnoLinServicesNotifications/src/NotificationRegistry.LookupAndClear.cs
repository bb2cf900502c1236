/*
 * Answers lookup queries and clears the registry's shared registration and subscription
 * collections, taking _lock for each access to them. Type checks match on both context and type,
 * and clearing registrations is refused while any subscription remains. Clearing subscriptions
 * builds one removal event per subscription inside the lock, then fires those events after
 * releasing it.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications
{
    public partial class NotificationRegistry : INotificationRegistry, IDisposable
    {
        public int SubscriptionCount
        {
            get
            {
                lock (_lock)
                {
                    // Subscriptions are grouped in per-key lists, so the total is the sum of their
                    // lengths; for example, lists of 3 and 2 give 5.
                    return _subscriptions.Sum(t => t.Value.Count);
                }
            }
        }

        public bool IsNotificationTypeRegistered(NotificationContext context, Type notificationType)
        {
            lock (_lock)
            {
                return _registeredNotificationTypes.Any(item => item.Context == context && item.NotificationType == notificationType);
            }
        }

        public bool IsNotificationTypeRegistered(Type notificationType)
        {
            // The context comes from the attribute on the type itself, and a type without that
            // attribute throws instead of returning false.
            var contextAttribute = notificationType.GetCustomAttribute<NotificationContextClassAttribute>();
            if (contextAttribute is null)
                throw new InvalidOperationException("The " + typeof(NotificationContextClassAttribute).Name + " is missing in the declaration of " + notificationType.Name + ".");

            lock (_lock)
            {
                return _registeredNotificationTypes.Any(item => item.Context == contextAttribute.Context && item.NotificationType == notificationType);
            }
        }

        public IEnumerable<NotificationRegistryItem> GetRegistryItems(Type notificationType)
        {
            lock (_lock)
            {
                // ToList runs inside the lock, so callers get a snapshot list rather than a lazy
                // query over the shared collection.
                return _registeredNotificationTypes.Where(item => item.NotificationType == notificationType).Select(item => item).ToList();
            }
        }

        public void ClearRegistrations()
        {
            lock (_lock)
            {
                if (_subscriptions.Count > 0)
                    throw new InvalidOperationException("Cannot clear notification registrations because there are registered subscriptions.");

                _registeredNotificationTypes.Clear();
            }
        }

        public void ClearSubscriptions()
        {
            // The key count only sets the starting capacity; the list grows to one entry per
            // subscription.
            var subscriptionRemovedEvents = new List<SubscriptionChangedEventArg>(_subscriptions.Count);

            lock (_lock)
            {
                foreach (var subscription in _subscriptions.SelectMany(x => x.Value))
                    subscriptionRemovedEvents.Add(new SubscriptionChangedEventArg(subscription.Context, subscription.Type, false, new string[0], subscription.PatientGuid is null, subscription.PatientGuid is not null ? new[] { subscription.PatientGuid.Value } : new Guid[0]));

                _subscriptions.Clear();
            }

            // Handlers run after the lock is released, so they do not run while _lock is held.
            foreach (var subscriptionRemovedEvent in subscriptionRemovedEvents)
                FireSubscriptionChanged(subscriptionRemovedEvent);
        }
    }
}
