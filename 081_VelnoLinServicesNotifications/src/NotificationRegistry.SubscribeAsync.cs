/*
 * Processes a subscription request in two phases: a synchronous call fills lists of response items
 * and change events, then each event is awaited in turn before the response is returned with the
 * request's context.
 */
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications;

public partial class NotificationRegistry : INotificationRegistry, IDisposable
{
    /// <inheritdoc/>
    public async Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
        where TDto : class, INotification
    {
        var responses = new List<SubscriptionResponseItem>();
        var events = new List<SubscriptionChangedEventArg>();

        // Events are only gathered by this call and raised afterwards, one at a time.
        SubscribeToNotificationTypeLocked(subscriptionRequest, responses, events);

        foreach (var evt in events)
        {
            await FireSubscriptionChangedAsync(evt, cancellationToken).ConfigureAwait(false);
        }

        // The response items are returned even when no change event was gathered.
        return new NotificationSubscriptionResponse(subscriptionRequest.Context, responses);
    }
}
