using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.EventBridge;
using VelnoLin.Tools.Extensions.Events;

namespace VelnoLin.Services.Notifications.EventBridge;

/// <summary>
/// A communication channel between an event aggregator and a notification infrastructure, bridging the two in a two-way fashion.
/// </summary>
public abstract class EventBridgeBase : IEventBridge, IDisposable
{
    #region Main interface

    /// <inheritdoc />
    public abstract Task StartAsync(CancellationToken cancellationToken = default);

    /// <inheritdoc />
    public abstract Task StopAsync(CancellationToken cancellationToken = default);

    #endregion Main interface

    /// <summary>
    /// Instantiates the event bridge.
    /// </summary>
    /// <param name="receivingManager">The receiving manager to subscribe and unsubscribe to notifications with.</param>
    protected EventBridgeBase(INotificationReceivingManager receivingManager)
    {
        _receivingManager = receivingManager;
    }

    /// <inheritdoc />
    public void Start()
    {
        // Runs the async start on the thread pool and blocks, so its awaits do not need the
        // caller's synchronization context. This keeps a blocked UI thread from deadlocking.
        Task.Run(() => StartAsync()).Wait();
    }

    /// <inheritdoc />    
    public void Stop()
    {
        // Same pattern as Start: the async stop runs on the thread pool and the caller blocks
        // until it finishes.
        Task.Run(() => StopAsync()).Wait();
    }

    /// <summary>
    /// Starts the event bridge to map published events of type <typeparamref name="TEvent"/> to subscribed notifications.
    /// </summary>
    /// <typeparam name="TEvent">The event type to bridge.</typeparam>
    /// <typeparam name="TPayload">The payload type of the event type.</typeparam>
    /// <typeparam name="TNotification">The type of notification to bridge.</typeparam>
    /// <typeparam name="TCategory">The notification category to subscribe and unsubscribe to.</typeparam>
    /// <param name="notificationSubscriptionRequestFactory">A function that creates the notification subscription request from the point of view of the system.</param> 
    protected void StartMediation<TEvent, TPayload, TNotification, TCategory>(NotificationSubscriptionRequestFactory<TNotification, TCategory> notificationSubscriptionRequestFactory)
        where TEvent : OwsCompositePresentationEvent<TPayload>
        where TNotification : class, INotification
    {
        async Task Action()
        {
            // The factory must be registered before the handler is added, because the handler
            // looks it up by this key when the first listener appears.
            await _mutex.WaitAsync().ConfigureAwait(false);

            try
            {
                _notificationSubscriptionRequestFactories[(typeof(TNotification), typeof(TEvent))] = notificationSubscriptionRequestFactory;
            }
            finally
            {
                _mutex.Release();
            }

            await OwsEventSubscriptionTracker<TPayload>.AddSubscriptionHandlerAsync(this,
                SubscriptionHandlerAsync<TEvent, TNotification, TCategory>,
                SubscriptionHandlerSync<TEvent, TNotification, TCategory>).ConfigureAwait(false);
        }

        // Blocks on a thread-pool task so the awaited tracker call does not resume on a blocked
        // caller context.
        Task.Run(Action).Wait();
    }

    /// <summary>
    /// Stops the event bridge to map published events of type <typeparamref name="TEvent"/> to subscribed notifications.
    /// </summary>
    /// <typeparam name="TEvent">The event type to map.</typeparam>
    /// <typeparam name="TPayload">The payload type of the event type.</typeparam>
    /// <typeparam name="TNotification">The type of notification to bridge.</typeparam>
    /// <typeparam name="TCategory">The notification category to category to subscribe and unsubscribe to.</typeparam>
    protected void StopMediation<TEvent, TPayload, TNotification, TCategory>()
        where TEvent : OwsCompositePresentationEvent<TPayload>
        where TNotification : class, INotification
    {
        // Blocks on a thread-pool task. Action is a local function, so it can be used before its
        // declaration.
        Task.Run(Action).Wait();

        async Task Action()
        {
            await StopMediationAsync<TEvent, TPayload, TNotification, TCategory>().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Starts the event bridge to map published events of type <typeparamref name="TEvent"/> to subscribed notifications.
    /// </summary>
    /// <typeparam name="TEvent">The event type to bridge.</typeparam>
    /// <typeparam name="TPayload">The payload type of the event type.</typeparam>
    /// <typeparam name="TNotification">The type of notification to bridge.</typeparam>
    /// <typeparam name="TCategory">The notification category to subscribe and unsubscribe to.</typeparam>
    /// <param name="notificationSubscriptionRequestFactory">A function that creates the notification subscription request from the point of view of the system.</param> 
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    protected async Task StartMediationAsync<TEvent, TPayload, TNotification, TCategory>(NotificationSubscriptionRequestFactory<TNotification, TCategory> notificationSubscriptionRequestFactory, CancellationToken cancellationToken = default)
        where TEvent : OwsCompositePresentationEvent<TPayload>
        where TNotification : class, INotification
    {
        // The factory must be registered before the handler is added, because the handler reads it
        // by key.
        await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);

        try
        {
            _notificationSubscriptionRequestFactories[(typeof(TNotification), typeof(TEvent))] = notificationSubscriptionRequestFactory;
        }
        finally
        {
            // Released before calling the tracker. The handlers take this same SemaphoreSlim,
            // which is not reentrant, so holding it across that call could block a handler that
            // runs during it.
            _mutex.Release();
        }

        await OwsEventSubscriptionTracker<TPayload>.AddSubscriptionHandlerAsync(this,
            SubscriptionHandlerAsync<TEvent, TNotification, TCategory>,
            SubscriptionHandlerSync<TEvent, TNotification, TCategory>,
            cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Stops the event bridge to map published events of type <typeparamref name="TEvent"/> to subscribed notifications.
    /// </summary>
    /// <typeparam name="TEvent">The event type to map.</typeparam>
    /// <typeparam name="TPayload">The payload type of the event type.</typeparam>
    /// <typeparam name="TNotification">The type of notification to bridge.</typeparam>
    /// <typeparam name="TCategory">The notification category to category to subscribe and unsubscribe to.</typeparam>
    /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
    protected async Task StopMediationAsync<TEvent, TPayload, TNotification, TCategory>(CancellationToken cancellationToken = default)
        where TEvent : OwsCompositePresentationEvent<TPayload>
        where TNotification : class, INotification
    {
        await _mutex.WaitAsync(cancellationToken).ConfigureAwait(false);

        try
        {
            // The factory is removed first, so it is gone by the time the handlers are detached.
            _notificationSubscriptionRequestFactories.Remove((typeof(TNotification), typeof(TEvent)));
        }
        finally
        {
            _mutex.Release();
        }

        OwsEventSubscriptionTracker<TPayload>.RemoveSubscriptionHandler(this,
            SubscriptionHandlerAsync<TEvent, TNotification, TCategory>,
            SubscriptionHandlerSync<TEvent, TNotification, TCategory>);
    }

    /// <summary>
    /// The callback method that is notified of changes to the notification subscription 
    /// amount.
    /// </summary>
    /// <param name="patientSelectionGuid">The selected patient guid (for patient-based events).</param>
    /// <param name="subscriptionCount">The number of subscriptions to the event.</param>
    private Task SubscriptionHandlerAsync<TEvent, TNotification, TCategory>(Guid patientSelectionGuid, int subscriptionCount, CancellationToken cancellationToken)
        where TNotification : class, INotification
    {
        SubscriptionHandlerSync<TEvent, TNotification, TCategory>(patientSelectionGuid, subscriptionCount);

        return Task.CompletedTask;
    }

    private void SubscriptionHandlerSync<TEvent, TNotification, TCategory>(Guid patientSelectionGuid, int subscriptionCount)
        where TNotification : class, INotification
    {
        // Dispose sets the semaphore to null, so callbacks arriving after disposal do nothing.
        if (_mutex is null)
            return;
   
        // The patient guid is part of the key, so each patient gets its own subscription for the
        // same notification and event pair. Non-patient events use Guid.Empty and share one entry.
        var dictionaryKey = new SubscriptionKey
        {
            NotificationType = typeof(TNotification),
            EventType = typeof(TEvent),
            PatientSelectionGuid = patientSelectionGuid,
        };

        // This key leaves out TCategory and the patient. One factory serves every patient of a
        // pair, and a later registration for the same pair replaces the earlier one.
        var notificationSubscriptionFactoryKey = (typeof(TNotification), typeof(TEvent));

        // Guid.Empty is passed to the factory as null, meaning "no patient". For example, an event
        // without a patient yields factory(null).
        Guid? nullablePatientSelectionGuid = patientSelectionGuid != Guid.Empty ? patientSelectionGuid : null;

        _mutex.Wait();

        try
        {
            // A count of zero means the last listener is gone. An untracked key is ignored, so
            // repeated zero counts are harmless.
            if (subscriptionCount == 0)
            {
                if (_notificationSubscriptions.TryGetValue(dictionaryKey, out var subscriptionInfo))
                {
                    // The subclass hook runs before the unsubscribe, while the response is still
                    // registered.
                    OnUnsubscribing(subscriptionInfo.Subscription);

                    _receivingManager.UnsubscribeFromNotificationType(subscriptionInfo.Subscription);

                    // The entry is removed only after the unsubscribe returns. If the unsubscribe
                    // throws, the entry stays.
                    _notificationSubscriptions.Remove(dictionaryKey);
                }
            }
            else
            {
                // Only the transition to the first listener subscribes. Counts of 2, 3 and so on
                // for a tracked key are no-ops, and negative counts change nothing.
                if (subscriptionCount >= 1 && !_notificationSubscriptions.ContainsKey(dictionaryKey))
                {
                    // The cast holds because the entry was stored under the same TNotification and
                    // TEvent. It throws if no factory is registered for this pair.
                    var notificationSubscriptionRequestFactory =
                        (NotificationSubscriptionRequestFactory<TNotification, TCategory>)_notificationSubscriptionRequestFactories[notificationSubscriptionFactoryKey];

                    var notificationSubscriptionRequest =
                        notificationSubscriptionRequestFactory(nullablePatientSelectionGuid);

                    // The hook runs before the subscribe call, so the subclass can amend the
                    // request that is actually sent.
                    OnSubscribing(notificationSubscriptionRequest);

                    var notificationSubscriptionResponse =
                        _receivingManager.SubscribeToNotificationType<TNotification, TCategory>(notificationSubscriptionRequest);

                    // The entry is added only after the subscribe succeeds. If the subscribe
                    // throws, nothing is recorded, and the next non-zero count tries again.
                    _notificationSubscriptions.Add(dictionaryKey,
                        new SubscriptionInfo()
                        {
                            Subscription = notificationSubscriptionResponse
                        });
                }
            }
        }
        finally
        {
            _mutex.Release();
        }
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // A second Dispose returns early because the semaphore is already null.
        if (_mutex is null)
            return;

        // Stop runs while the semaphore still exists, because stopping can route through handlers
        // that wait on it.
        Stop();

        GC.SuppressFinalize(this);

        // Once this is null, late handler callbacks return at the null check instead of using a
        // disposed semaphore.
        _mutex.Dispose();
        _mutex = null;
    }

    /// <summary>
    /// Method is called prior to subscribing to a notification type enabling the subclass to add request info to the notification before subscribing.
    /// </summary>
    /// <param name="subscriptionRequest">The pre-subscribe request to subclass methods that deal with notification exchange groups, bindings, and queues.</param>
    protected virtual void OnSubscribing(NotificationSubscriptionRequest subscriptionRequest)
    {
    }
        
    /// <summary>
    /// Method is called prior to unsubscribing to a notification type enabling the subclass to remove exchange group items.
    /// </summary>
    protected virtual void OnUnsubscribing(NotificationSubscriptionResponse notificationSubscriptionResponse)
    {
    }

    /// <summary>
    /// Guards both dictionaries. It allows one holder at a time and is not reentrant.
    /// </summary>
    private SemaphoreSlim _mutex = new(1);
    private readonly INotificationReceivingManager _receivingManager;
    private readonly Dictionary<SubscriptionKey, SubscriptionInfo> _notificationSubscriptions = new();

    /// <summary>
    /// Stored as Delegate because each entry has different generic arguments. It is cast back in
    /// the handler.
    /// </summary>
    private readonly Dictionary<(Type notificationType, Type eventType), Delegate> _notificationSubscriptionRequestFactories =
        new();

    /// <summary>
    /// As a struct with no overrides, it uses the default value equality over all three fields.
    /// Equal type pairs and the same guid therefore map to one subscription.
    /// </summary>
    private struct SubscriptionKey
    {
        public Type NotificationType { get; set; }

        public Type EventType { get; set; }

        public Guid PatientSelectionGuid { get; set; }
    }

    private sealed class SubscriptionInfo
    {
        public NotificationSubscriptionResponse Subscription { get; set; }
    }

    /// <summary>
    /// A factory method that creates a notification subscription request.
    /// </summary>
    /// <typeparam name="TNotification">The notification type to create a subscription request for.</typeparam>
    /// <param name="patientSelectionGuid">A patient guid for patient-based event instances.</param>
    /// <returns>A new instance of a notification subscription request.</returns>
    protected delegate NotificationSubscriptionRequest<TNotification, TCategory>
        NotificationSubscriptionRequestFactory<TNotification, TCategory>(Guid? patientSelectionGuid)
        where TNotification : class, INotification;
}
