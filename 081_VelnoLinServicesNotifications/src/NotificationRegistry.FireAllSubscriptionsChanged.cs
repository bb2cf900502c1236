/*
 * Re-announces every stored subscription as a change: event arguments are built from a snapshot of
 * all subscriptions taken under the shared lock, then dispatched one by one through the
 * per-argument overload outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;

namespace VelnoLin.Services.Notifications;

public partial class NotificationRegistry : INotificationRegistry, IDisposable
{
    /// <inheritdoc/>
    public async Task FireSubscriptionChangedAsync(CancellationToken cancellationToken)
    {
        // Fails before any snapshot is taken when nothing is attached to receive the events.
        if (SubscriptionChangedAsync == null)
            throw new InvalidOperationException("The forwarder is not initialized.");

        List<SubscriptionChangedEventArg> customEventArgs = new();

        lock (_lock)
        {
            // Flattens every key's subscription list into one sequence.
            IEnumerable<NotificationSubscription> subscriptions = _subscriptions.SelectMany(kvp => kvp.Value);

            foreach (NotificationSubscription subscription in subscriptions)
            {
                // A subscription without a patient GUID gets true and an empty GUID array; with
                // one it gets false and a one-element array.
                customEventArgs.Add(new SubscriptionChangedEventArg(subscription.Context, subscription.Type, false, Array.Empty<string>(), subscription.PatientGuid is null, subscription.PatientGuid is null ? new Guid[0] : new Guid[] { subscription.PatientGuid.Value }));
            }
        }

        // Dispatched only after the lock is released, awaited one at a time in snapshot order.
        foreach (SubscriptionChangedEventArg? eventArgs in customEventArgs)
            await FireSubscriptionChangedAsync(eventArgs, cancellationToken).ConfigureAwait(false);
    }
}
