/*
 * Handles subscribing, unsubscribing, notification type discovery, subscription-change callbacks
 * and message delivery for the notification registry. Subscribing checks the request against the
 * registered type metadata, calling RegisterNotificationType first when the type is unknown. It
 * then adds a subscription under the requested type and, when a migrator targets that type, a
 * second one under the migrator's source type, appending aggregated SubscriptionChangedEventArg
 * values to caller-supplied lists. Unsubscribing removes subscriptions by id, recomputes the
 * aggregates and fires them after releasing the lock. Delivery snapshots the subscribers for a
 * message's runtime type under _lock and invokes them outside it; Dispose clears the shared
 * collections under the same lock.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Configuration;
using VelnoLin.Services.Notifications.InternalContracts;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Infrastructure.Core;

namespace VelnoLin.Services.Notifications
{
    /// <inheritdoc/>
    public partial class NotificationRegistry : INotificationRegistry, IDisposable
    {
        #region Subscription

        /// <summary>
        /// Validates, then mutates, all under _lock; because C# lock is reentrant, a caller already
        /// holding _lock can call this too. Results are appended to newSubscriptions and
        /// notificationEventArgs rather than fired, so the caller decides when to raise them.
        /// Invalid categories or a context mismatch throw ArgumentException before any subscription
        /// is added.
        /// </summary>
        private void SubscribeToNotificationTypeLocked<TDto, TCategory>(NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, List<SubscriptionResponseItem> newSubscriptions, List<SubscriptionChangedEventArg> notificationEventArgs)
            where TDto : class, INotification
        {
            lock (_lock)
            {
                // Lookup is a linear scan matching the exact Type, so a derived or generic-closed
                // type counts as a different notification type.
                var typeMetadata = _registeredNotificationTypes.FirstOrDefault(e => e.NotificationType == subscriptionRequest.NotificationType);
                if (typeMetadata == null)
                {
                    // Register type as it was not registered before
                    RegisterNotificationType(subscriptionRequest.NotificationType);
                    typeMetadata = _registeredNotificationTypes.FirstOrDefault(e => e.NotificationType == subscriptionRequest.NotificationType);
                }
                // Snapshot of the type's category names, used both to validate the request and as
                // the full set when deciding whether every category is covered.
                var registeredCategories = typeMetadata.Categories.ToList();
                // The category check is skipped for subscribe-all requests and for the Tracking
                // context. Each requested category is turned into a string with ToString and must
                // equal a registered name exactly; an enum value Alarm must be registered as
                // "Alarm".
                if (!subscriptionRequest.SubscribeForAllCategories && subscriptionRequest.Context != NotificationContext.Tracking)
                {
                    foreach (string category in subscriptionRequest.Categories.Select(e => e.ToString()))
                    {
                        if (!registeredCategories.Contains(category))
                        {
                            throw new ArgumentException($"The subscription of type {subscriptionRequest.NotificationType} has an invalid category {category}.");
                        }
                    }
                }
                // This check runs after the category check, so a request failing both reports the
                // category error.
                if (typeMetadata.Context != subscriptionRequest.Context)
                {
                    throw new ArgumentException($"The type {typeMetadata.NotificationType} was registered with notification context {typeMetadata.Context} but was subscribed with {subscriptionRequest.Context}.");
                }

                // Only the first registered migrator whose TargetType equals the requested type is
                // used; the subscriber is then also registered under that migrator's SourceType.
                var migrator = _registeredMigrators.FirstOrDefault(m => m.TargetType == subscriptionRequest.NotificationType);
                if (migrator is not null)
                {
                    // If the migrator's source type is not registered, no migrator subscription is
                    // created and only the direct subscription below is added.
                    var targetMigratorMetadata = _registeredNotificationTypes.FirstOrDefault(e => e.NotificationType == migrator.SourceType);
                    if (targetMigratorMetadata is not null)
                    {
                        var categoriesWithoutMigrations = subscriptionRequest.GetCategories();
                        // Requested categories are narrowed to those the source type also
                        // registers: requesting {A, B, C} against a source with {B, C, D} leaves
                        // {B, C}. An empty result skips the migrator branch unless the request is
                        // for all categories.
                        categoriesWithoutMigrations = categoriesWithoutMigrations.Intersect(targetMigratorMetadata.Categories).ToList();

                        if (categoriesWithoutMigrations.Count > 0 || subscriptionRequest.SubscribeForAllCategories)
                        {
                            // Ok, so at least ONE category is subscribed for! Let's make this happen!
                            MigratorNotificationSubscription sub = new(targetMigratorMetadata.Context,
                                                                       migrator.SourceType,
                                                                       categoriesWithoutMigrations,
                                                                       subscriptionRequest.SubscribeForAllCategories,
                                                                       subscriptionRequest.PatientGuid,
                                                                       this,
                                                                       migrator);

                            IList<NotificationSubscription> registeredSubscriptions;
                            if (_subscriptions.ContainsKey(migrator.SourceType))
                            {
                                // Found an existing registered entry.
                                registeredSubscriptions = _subscriptions[migrator.SourceType];
                                registeredSubscriptions.Add(sub);
                            }
                            else
                            {
                                // No subscription for that type
                                registeredSubscriptions = new List<NotificationSubscription> { sub };
                                _subscriptions.Add(migrator.SourceType, registeredSubscriptions);
                            }

                            // The migrator subscription gets its own response item, so one request
                            // can yield two ids; both must be unsubscribed to remove the
                            // subscriber completely.
                            newSubscriptions.Add(new(sub.Type, sub.Id));
                            // The aggregate for the source type is built from the source type's
                            // own category list, while the context passed is the request's.
                            notificationEventArgs.AddRange(GetSubscriptionParameters(subscriptionRequest.Context, migrator.SourceType, registeredSubscriptions, targetMigratorMetadata.Categories.ToList()));
                        }
                    }
                }

                IList<NotificationSubscription> subscriptions;
                // The direct subscription is always added, after any migrator subscription,
                // whether or not the type already had subscribers.
                if (_subscriptions.ContainsKey(subscriptionRequest.NotificationType))
                {
                    // Found an existing registered entry.
                    subscriptions = _subscriptions[subscriptionRequest.NotificationType];
                    NotificationSubscription subscription = subscriptionRequest.ToNotificationSubscription();
                    subscriptions.Add(subscription);
                    newSubscriptions.Add(new(subscription.Type, subscription.Id));
                }
                else
                {
                    // No subscription for that type
                    NotificationSubscription subscription = subscriptionRequest.ToNotificationSubscription();
                    subscriptions = new List<NotificationSubscription> { subscription };
                    _subscriptions.Add(subscriptionRequest.NotificationType, subscriptions);
                    newSubscriptions.Add(new(subscription.Type, subscription.Id));
                }

                var categoriesSubscribedFor = subscriptionRequest.GetCategories();

                // The aggregate covers every subscription of the type, including the one just
                // added.
                notificationEventArgs.AddRange(GetSubscriptionParameters(subscriptionRequest.Context, subscriptionRequest.NotificationType, subscriptions, registeredCategories));
            }
        }

        /// <summary>
        /// Folds all subscriptions of one type into a single event argument; the returned list
        /// always holds exactly one element. The capacity taken from _subscriptions.Count only
        /// sizes the list. An empty subscription list produces an event with no categories, no
        /// patients and both all-flags false.
        /// </summary>
        private List<SubscriptionChangedEventArg> GetSubscriptionParameters(NotificationContext context, Type notificationType, IList<NotificationSubscription> registeredSubscriptions, IList<string> registeredCategories)
        {
            List<SubscriptionChangedEventArg> fireNotifications = new(_subscriptions.Count);

            if (registeredSubscriptions.Count == 0)
            {
                // Everybody was unsubscribed.
                fireNotifications.Add(new(context, notificationType, allCategories: false, categories: new List<string>(0), allPatients: false, patientGuids: new List<Guid>(0)));
            }
            else
            {
                bool subscribedToAllCategories = false;
                bool subscribedToAllPatients = false;
                List<string> subscribedCategories = new List<string>();
                List<Guid> subscribedPatients = new List<Guid>();

                foreach (NotificationSubscription sub in registeredSubscriptions)
                {
                    // Each subscription appends its categories and patient ids to the shared lists
                    // and may set either all-flag through the ref parameters.
                    sub.GetSubscriptionParameters(context, notificationType, subscribedCategories, ref subscribedToAllCategories, subscribedPatients, ref subscribedToAllPatients);
                }

                // If there is only one single subscriber, it will be managed by the TSubscriber logic
                // But if ten different subscribers subscribe to 4 of the five categories, we might
                // want to know that all categories are subscribed anyway.
                if (!subscribedToAllCategories && context != NotificationContext.Tracking)
                {
                    // Promotion example: registered {A, B, C}, one subscriber with {A, B} and
                    // another with {B, C} gives distinct {A, B, C}; the count 3 reaches 3, each
                    // registered name is found, so the all-categories flag becomes true.
                    var distinctCategories = subscribedCategories.Distinct().ToList();
                    // The count comparison is a quick pre-check; fewer distinct names than
                    // registered categories cannot cover them all, so the per-category loop is
                    // skipped.
                    if (distinctCategories.Count >= registeredCategories.Count)
                    {
                        bool allSubscribed = true;
                        foreach (var category in registeredCategories)
                        {
                            allSubscribed &= distinctCategories.Contains(category);
                        }
                        subscribedToAllCategories = allSubscribed;
                        subscribedCategories.Clear();
                    }
                }

                // Once all patients are covered, the individual ids are dropped so the event
                // carries only the flag.
                if (subscribedToAllPatients)
                {
                    subscribedPatients.Clear();
                }

                fireNotifications.Add(new(context, notificationType, subscribedToAllCategories, subscribedCategories, subscribedToAllPatients, subscribedPatients));
            }

            return fireNotifications;
        }
        #endregion

        #region unsubscription
        /// <inheritdoc/>
        public void UnsubscribeFromNotificationType(NotificationSubscriptionResponse unsubscriptionRequest)
        {
            // Events are collected under the lock and fired after it is released, so handlers
            // never run while _lock is held.
            var fireNotifications = new List<SubscriptionChangedEventArg>();

            lock (_lock)
            {
                // Items are processed in order; if one throws, earlier items stay removed and no
                // collected event is fired, because firing happens after the loop.
                foreach (var subscriptionItem in unsubscriptionRequest.Subscriptions)
                {
                    // An unknown type throws ArgumentException, while an unknown id or a context
                    // mismatch throws InvalidOperationException.
                    if (!_subscriptions.ContainsKey(subscriptionItem.SubscriptionType))
                    {
                        throw new ArgumentException($"The unsubscription type {subscriptionItem.SubscriptionType} is invalid.");
                    }

                    var subscriptions = _subscriptions[subscriptionItem.SubscriptionType];
                    NotificationSubscription? subscription = subscriptions.FirstOrDefault(e => e.Id == subscriptionItem.Id);

                    if (subscription == null)
                    {
                        throw new InvalidOperationException("The subscription id of the unsubscribe request is invalid.");
                    }

                    if (subscription.Context != unsubscriptionRequest.Context)
                    {
                        throw new InvalidOperationException("The notification context of the subscription and the unsubscribe request are different.");
                    }

                    var registeredTypeItem = _registeredNotificationTypes.FirstOrDefault(e => e.NotificationType == subscriptionItem.SubscriptionType);

                    if (registeredTypeItem == null)
                    {
                        // Should never happen, but just to be sure...
                        throw new InvalidOperationException($"The notification type {subscriptionItem.SubscriptionType} was not registered.");
                    }

                    subscriptions.Remove(subscription);
                    // The aggregate is recomputed from the remaining subscriptions; removing the
                    // last one yields the nothing-subscribed event.
                    fireNotifications.AddRange(GetSubscriptionParameters(unsubscriptionRequest.Context, subscriptionItem.SubscriptionType, subscriptions, registeredTypeItem.Categories.ToList()));

                    if (subscriptions.Count == 0)
                    {
                        // The empty list is removed after its event is computed, so a later
                        // subscription to the type creates a new entry.
                        _subscriptions.Remove(subscriptionItem.SubscriptionType);
                    }
                }
            }

            foreach (var item in fireNotifications)
            {
                FireSubscriptionChanged(item);
            }
        }
        #endregion

        #region Notification Type DiscoveryRe

        /// <inheritdoc/>
        public IEnumerable<Type> DiscoverAvailableNotificationTypes()
        {
            // Scans the assemblies of the current AppDomain.
            return NotificationTypeHelper.GetNotificationTypes(AppDomain.CurrentDomain);
        }

        /// <inheritdoc/>
        public IEnumerable<IMigrator> DiscoverMigrators()
        {
            return MigratorHelper.GetMigrators(AppDomain.CurrentDomain);
        }

        /// <inheritdoc/>
        public IEnumerable<Type>? ProbeNotificationTypes(string filePath)
        {
            // A null result from either helper is passed on as null instead of an empty sequence.
            var assembly = NotificationTypeHelper.FileAsNetAssembly(filePath);

            if (assembly == null)
            {
                return null;
            }

            IEnumerable<Type>? types = NotificationTypeHelper.GetNotificationTypes(assembly);

            if (types == null) { return null; }

            return types;
        }

        /// <inheritdoc/>
        public Action<SubscriptionChangedEventArg>? SubscriptionChanged
        {
            // Setting the property replaces the handler outright; there is no multicast add or
            // remove.
            get { return _subscriptionChangedHandler; }
            set { _subscriptionChangedHandler = value; }
        }

        /// <inheritdoc/>
        public Func<SubscriptionChangedEventArg, CancellationToken, Task>? SubscriptionChangedAsync
        {
            get { return _subscriptionChangedAsyncHandler; }
            set { _subscriptionChangedAsyncHandler = value; }
        }

        /// <summary>
        /// Informs the registry that the subscription changed.
        /// </summary>
        /// <param name="args">New subscription parameters.</param>
        public void FireSubscriptionChanged(SubscriptionChangedEventArg args)
        {
            // Only the synchronous handler is checked. Without one, the event is queued in
            // _pendingSubscriptionNotifications under the lock instead of being dropped.
            if (this.SubscriptionChanged == null)
            {
                lock (_lock)
                {
                    _pendingSubscriptionNotifications.Add(args);
                }
                return;
            }

            // The property is read again here; if it was cleared after the check, the
            // null-conditional call skips it and the event is neither delivered nor queued.
            this.SubscriptionChanged?.Invoke(args);
        }

        /// <summary>
        /// Asynchronously fires the <see cref="SubscriptionChangedAsync"/> callback, providing the specified <paramref name="args"/> to it and constraining the operation with the supplied <paramref name="cancellationToken"/>.
        /// </summary>
        /// <param name="args">The arguments containing the updated subscription data.</param>
        /// <param name="cancellationToken">The cancellation token that can be used to cancel the notification operation.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task FireSubscriptionChangedAsync(SubscriptionChangedEventArg args, CancellationToken cancellationToken)
        {
            // The handler is read once into a local, so the null check and the call use the same
            // delegate. Events without an async handler go into the same pending list the
            // synchronous path uses.
            var handler = this.SubscriptionChangedAsync;
            if (handler == null)
            {
                lock (_lock)
                {
                    _pendingSubscriptionNotifications.Add(args);
                }
                return;
            }

            await handler(args, cancellationToken);
        }

        #endregion

        #region Message Processing

        /// <inheritdoc/>
        public void ProcessMessage(object? sender, string category, INotification message, Guid? trackingId, string? clientIdSender)
        {
            // Dispatch is keyed by the message's runtime type, so only subscriptions registered
            // under that exact type receive it.
            var notificationType = message.GetType();

            ProcessMessageInternal(sender, category, message, notificationType, trackingId, clientIdSender);
        }

        private void ProcessMessageInternal(object? sender, string category, INotification message, Type messageType, Guid? trackingId, string? clientIdSender)
        {
            List<NotificationSubscription>? subscriptionsCopy = null;
            lock (_lock)
            {
                if (_subscriptions.ContainsKey(messageType))
                {
                    // The subscriber list is copied under the lock; the delivery loop below runs
                    // on the copy without holding _lock.
                    subscriptionsCopy = _subscriptions[messageType].ToList();
                }
            }
            if (subscriptionsCopy != null)
            {
                // Iterates a copy so a subscriber can subscribe or unsubscribe during delivery
                // without breaking the loop. The copy is taken under the lock.
                foreach (var subscription in subscriptionsCopy)
                {
                    try
                    {
                        // An exception from one subscriber is logged and delivery continues with
                        // the next, so one faulty handler cannot block the others.
                        subscription.Invoke(sender, category, message, trackingId, clientIdSender);
                    }
                    catch (Exception exception)
                    {
                        _logger.Error(exception);
                    }
                }
            }
        }

        /// <summary>
        /// All conversions run before any delivery, so an exception from one migrator's Convert
        /// propagates before any converted message is dispatched. Each converted message is then
        /// dispatched by its own runtime type.
        /// </summary>
        private void ProcessMigration(object? sender, string category, INotification message, Guid? trackingId, string? clientIdSender, List<IMigrator> suitableMigrators)
        {
            var newMessages = new List<INotification>(suitableMigrators.Count());
            foreach (var migrator in suitableMigrators)
            {
                var migrated = migrator.Convert(message);
                newMessages.Add(migrated);
            }

            foreach (var migrated in newMessages)
            {
                var notificationType = migrated.GetType();
                ProcessMessageInternal(sender, category, migrated, notificationType, trackingId, clientIdSender);
            }
        }

        /// <summary>
        /// Returns a snapshot taken under the lock, so the caller can iterate it without holding
        /// _lock while other threads change the registry.
        /// </summary>
        private List<IMigrator> GetMigratorsLocked()
        {
            lock (_lock)
            {
                return _registeredMigrators.ToList();
            }
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Disposes <see cref="NotificationRegistry"/>.
        /// </summary>
        public void Dispose()
        {
            // The four collections are cleared under the lock, while the SubscriptionChanged and
            // SubscriptionChangedAsync handlers stay as they were set.
            lock (_lock)
            {
                _registeredNotificationTypes.Clear();
                _registeredMigrators.Clear();
                _pendingSubscriptionNotifications.Clear();
                _subscriptions.Clear();
            }
        }
        #endregion
    }
}
