using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.InternalContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Services.Notifications
{
    /// <inheritdoc />
    public partial class NotificationRegistry: INotificationRegistry, IDisposable
    {
        private readonly List<NotificationRegistryItem> _registeredNotificationTypes;
        private readonly List<IMigrator> _registeredMigrators;
        private readonly object _lock;
        private Dictionary<Type, IList<NotificationSubscription>> _subscriptions;
        private readonly List<SubscriptionChangedEventArg> _pendingSubscriptionNotifications;
        private readonly ILogger _logger;
        private Action<SubscriptionChangedEventArg> _subscriptionChangedHandler;
        private Func<SubscriptionChangedEventArg, CancellationToken, Task> _subscriptionChangedAsyncHandler;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="loggerService"></param>
        public NotificationRegistry(ILoggerService loggerService)
        {
            // All mutable state below is read and written only under _lock.
            _registeredNotificationTypes = new List<NotificationRegistryItem>();
            _registeredMigrators = new List<IMigrator>();
            _lock = new object();
            _subscriptions = new Dictionary<Type, IList<NotificationSubscription>>();
            _pendingSubscriptionNotifications = new List<SubscriptionChangedEventArg>();
            _logger = loggerService.GetLogger(this);
        }

        /// <summary>
        /// The currently registered notification types.
        /// </summary>
        public IEnumerable<Type> RegisteredNotificationTypes
        {
            get
            {
                lock (_lock)
                {
                    // The list is copied while the lock is held, so callers enumerate a snapshot
                    // and are not affected by later changes.
                    return _registeredNotificationTypes.Select(x => x.NotificationType).ToList();
                }
            }
        }

        /// <summary>
        /// Registers a notification type with the given notification context.
        /// </summary>
        /// <param name="registrationRequest">The type and the context and the categories.</param>
        /// <returns>The number of registrations of the given type.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the type is already registered with a different
        /// categories. Different notification contexts are not supported by the method.</exception>
        public int RegisterNotificationType(TypeRegistrationRequest registrationRequest)
        {
            lock (_lock)
            {
				var item = _registeredNotificationTypes.FirstOrDefault(x => x.NotificationType == registrationRequest.NotificationType);
                if (item is not null)
                {
                    // A repeat registration must carry matching categories. On a mismatch the call
                    // throws and the count is left unchanged.
                    if (!item.CheckCategories(registrationRequest.Categories))
                    {
                        throw new InvalidOperationException($"The notification type {registrationRequest.NotificationType} is already registered with different categories.");
                    }

                    // A repeat registration adds to the existing entry and returns the new count,
                    // for example 2 after the second call.
                    return item.AddRegistration();
                }

                _registeredNotificationTypes?.Add(new NotificationRegistryItem(registrationRequest));

                // A new entry starts with one registration.
                return 1;
            }
        }

        internal static bool CanRegisterNotificationType(NotificationContext context, Type notificationType)
        {
            if (((TypeRegistrationRequest)notificationType).Context != context)
                return false;

            return true;
        }

        /// <summary>
        /// Registers a notification type with the given notification context.
        /// </summary>
        /// <param name="type">The notification type to register. The type must have the NotificationContextClassAttribute.</param>
        /// <returns>The number of registrations of the given type.</returns>
        /// <exception cref="InvalidOperationException">Thrown when the type is already registered with a different
        /// categories. Different notification contexts are not supported by the method.</exception>
        public int RegisterNotificationType(Type type)
        {
            return RegisterNotificationType((TypeRegistrationRequest)type);
        }

        /// <summary>
        /// Registers a migrator to convert a notification type to another version.
        /// </summary>
        /// <param name="migrator">The migrator which must have NotificationContextClassAttribute.</param>
        public void RegisterMigrator(IMigrator migrator)
        {
            lock (_lock)
            {
                NotificationRegistryItem sourceItem = _registeredNotificationTypes.FirstOrDefault(x => x.NotificationType == migrator.SourceType);

                // Both ends must already be registered, so any migrator in the list always refers
                // to known types.
                if(sourceItem is null)
                    throw new ArgumentException($"The source type {migrator.SourceType} is not registered.");

                NotificationRegistryItem targetRegistryItem =
                    _registeredNotificationTypes.FirstOrDefault(x => x.NotificationType == migrator.TargetType);

                if (targetRegistryItem is null)
                    throw new ArgumentException($"The target type {migrator.TargetType} is not registered.");

                // A migrator may only link types registered under the same context, even when both
                // types are registered.
                if (sourceItem.NotificationContext != targetRegistryItem.NotificationContext)
                {
                    throw new InvalidOperationException($"The registration of migrator {migrator.GetType()} " +
                                                        $"fails because {migrator.SourceType} and " +
                                                        $"{migrator.TargetType} are registered with different contexts.");
                }

                // The loop check runs before the add, so the registered list stays free of any
                // chain this search detects.
                if (SearchForCircularMigrator(migrator, migrator))
                {
                    throw new InvalidOperationException($"The registration of the migrator {migrator.GetType()} " +
                                                        $"fails because there is a circular migrator chain.");
                }

                _registeredMigrators.Add(migrator);
            }
        }

        /// <summary>
        /// Walks backwards from the new migrator's source. Each step finds a registered migrator
        /// whose target is the current source. If that migrator's source equals the new migrator's
        /// target, adding the new one would close a loop. Example: with A-&gt;B registered, adding
        /// B-&gt;A starts at source B and finds A-&gt;B, whose source A equals the new target A, so
        /// this returns true. Every match is followed at each step.
        /// </summary>
        private bool SearchForCircularMigrator(IMigrator baseMigrator, IMigrator? currentMigrator)
        {
            // The new migrator is passed as the starting point, so the first step is never null.
            if (currentMigrator!.SourceType == baseMigrator.TargetType)
                return true;

            foreach (var item in _registeredMigrators.Where(x => x.TargetType == currentMigrator.SourceType))
            {
                if (SearchForCircularMigrator(baseMigrator, item))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unregisters a type and its context from the notifications.
        /// </summary>
        /// <param name="type">The type to unregister.</param>
        /// <returns>The number of remaining registrations of the type.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the given type hasn't been registered or if the type is used by a registered migrator.</exception>
        public int UnregisterNotificationType(Type type)
        {
            // This overload takes the context from the type's NotificationContextClassAttribute.
            // It throws before taking the lock if the attribute is absent.
            var attribute = type.GetCustomAttribute<NotificationContextClassAttribute>();

            if (attribute is null)
                throw new InvalidOperationException(
                    $"The notification type {type} has no NotificationContextClassAttribute declared.");

            // The attribute's context must match the registered context, or the lookup below
            // throws ArgumentException.
            return UnregisterNotificationType(type, attribute.Context);
        }

        /// <summary>
        /// Unregister a type and its context from the notifications.
        /// </summary>
        /// <param name="type">The type to unregister.</param>
        /// <param name="context">The context of the notification type.</param>
        /// <returns>The number of remaining registrations of the type.</returns>
        /// <exception cref="InvalidOperationException">Thrown if the type is still in use or when the type is registered with a different context than provided in the context parameter.</exception>        
        public int UnregisterNotificationType(Type type, NotificationContext context)
        {
            lock (_lock)
            {
                // Usage checks come before the registration lookup. A type still referenced by a
                // migrator or a subscription is rejected before its context is compared.
                IMigrator? otherUser = _registeredMigrators.FirstOrDefault(x => x.SourceType == type || x.TargetType == type);

                if (otherUser is not null)
                {
                    throw new InvalidOperationException(
                        $"Cannot unregister {type} because migrator {otherUser.GetType()} references it.");
                }

                if (_subscriptions.ContainsKey(type))
                {
                    throw new InvalidOperationException(
                        $"Cannot unregister {type} because there is a subscription for it.");
                }

                NotificationRegistryItem? item =
                    _registeredNotificationTypes.FirstOrDefault(x => x.NotificationType == type && x.NotificationContext == context);

                if (item is null)
                    throw new ArgumentException(
                        $"The notification {type} is not registered or it is registered with a different context.");

                // This decrements the registration count. The entry is dropped only when the count
                // reaches zero, so a type registered twice needs two unregister calls.
                int count = item.RemoveRegistration();

                // Once the entry is removed, a later registration starts again at 1 and may use
                // new categories.
                if(count == 0)
                    _registeredNotificationTypes.Remove(item);

                return count;
            }
        }


        /// <summary>
        /// Removes a migrator from the migrator list.
        /// </summary>
        /// <param name="migrator">The migrator to remove.</param>
        public void UnregisterMigrator(IMigrator migrator)
        {
            lock (_lock)
            {
                // No in-use check is made here. Removing a migrator that is not in the list leaves
                // the list unchanged.
                _registeredMigrators.Remove(migrator);
            }
        }

        /// <summary>
        /// Synchronous version of the SubscribeToNotificationTypeAsync method.
        /// </summary>
        /// <param name="subscriptionRequest"></param>
        /// <typeparam name="TDto"></typeparam>
        /// <returns>The subscription response. The number of subscriptions with the same
        /// event hub name must be known to generate subscription id.</returns>
        public NotificationSubscriptionResponse SubscribeToNotificationType<TDto, TCategory>(
            NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest)
			where TDto : class, INotification
        {
            // Change events are collected while the lock is held and raised only after it is
            // released. Handlers therefore run outside the lock and can call back into the
            // registry without blocking other callers.
            var allEvents = new List<SubscriptionChangedEventArg>();
            var responseItems = new List<SubscriptionResponseItem>();

            this.SubscribeToNotificationTypeLocked(subscriptionRequest, responseItems, allEvents);

            // Events are raised in the order they were collected, once each, on the calling
            // thread.
            foreach (SubscriptionChangedEventArg args in allEvents)
            {
                FireSubscriptionChanged(args);
            }

            return new NotificationSubscriptionResponse(subscriptionRequest.Context, responseItems);
        }


        /// <summary>
        /// Add a new notification subscription for the type provided. The subscription instance
        /// is responsible for storing and communicating information about the subscribed event
        /// hubs and should be able to serialize the information to be restored at a later time.
        /// </summary>
        /// <param name="subscriptionRequest">The type to subscribe.</param>
        /// <param name="cancellationToken">The cancellation token. </param>
        /// <typeparam name="TDto"></typeparam>
        /// <typeparam name="TCategory"></typeparam>
        /// <returns>The subscription response. The number of subscriptions with the same event hub name must be known to generate a subscription id.</returns>
        public async Task<NotificationSubscriptionResponse> SubscribeToNotificationTypeAsync<TDto, TCategory>(
            NotificationSubscriptionRequest<TDto, TCategory> subscriptionRequest, CancellationToken cancellationToken)
            where TDto : class, INotification
        {
            var allEvents = new List<SubscriptionChangedEventArg>();
            var responseItems = new List<SubscriptionResponseItem>();

            // The subscription is recorded synchronously under the lock. No await happens while
            // the lock is held, which a lock statement would not allow anyway.
            this.SubscribeToNotificationTypeLocked(subscriptionRequest, responseItems, allEvents);


            // Each handler call is awaited before the next one starts, so events arrive in order.
            // Cancellation stops the remaining events, but the subscription has already been
            // recorded.
            foreach (SubscriptionChangedEventArg args in allEvents)
            {
                await FireSubscriptionChangedAsync(args, cancellationToken);
            }

            return new NotificationSubscriptionResponse(subscriptionRequest.Context, responseItems);
        }
    }
}
