/*
 * Notifications are delivered to the SubscriptionChangedAsync handler if one is set, and are
 * otherwise queued under _lock. The parameterless overload later delivers the queued notifications
 * in the order they were added, so the handler must be assigned before it is called.
 */
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications
{
    public partial class NotificationRegistry : INotificationRegistry, IDisposable
    {
        protected virtual async Task ForwardToHandlerAsync(CancellationToken cancellationToken)
        {
            List<SubscriptionChangedEventArg> pendingNotifications;

            lock (_lock)
            {
                // The check throws before the queue is touched, so queued notifications stay in
                // place until a handler exists.
                if (SubscriptionChangedAsync == null)
                    throw new InvalidOperationException("The forwarder is not initialized.");

                // Copying and clearing under the lock lets the handler run outside it.
                // Notifications added after this point wait for the next drain.
                pendingNotifications = _pendingSubscriptionNotifications.ToList();
                _pendingSubscriptionNotifications.Clear();
            }

            foreach (var eventArg in pendingNotifications)
            {
                // Notifications are awaited one at a time. If one throws, the rest of the copied
                // batch is not delivered and is already gone from the queue.
                await SubscriptionChangedAsync(eventArg, cancellationToken).ConfigureAwait(false);
            }
        }

        protected virtual async Task ForwardToHandlerAsync(SubscriptionChangedEventArg args, CancellationToken cancellationToken)
        {
            if (SubscriptionChangedAsync != null)
            {
                await SubscriptionChangedAsync(args, cancellationToken).ConfigureAwait(false);
            }
            else
            {
                // With no handler, the notification is stored for the parameterless overload to
                // deliver later.
                lock (_lock)
                {
                    _pendingSubscriptionNotifications.Add(args);
                }
            }
        }
    }
}
