using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Services.NotificationService.Contracts;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.NotificationService
{
    /// <summary>
    /// <see cref="INotificationReceiver"/> of the application: one subscription of the application's
    /// <see cref="INotificationReceivingManager"/> for <see cref="LegacyNotificationEnvelope"/>s, made with the
    /// first registration and ended with the last; each received notification goes to the callbacks
    /// registered for its class (or a base class or interface of it), in registration order. The
    /// communication events follow the connection state of the <see cref="INotificationManager"/>.
    /// </summary>
    public class NotificationReceiver : INotificationReceiver, IDisposable
    {
        private readonly INotificationReceivingManager _receivingManager;
        private readonly INotificationManager _notificationManager;
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        private readonly EventHandler<NotificationEventArgs<LegacyNotificationEnvelope, string>> _envelopeHandler;
        private NotificationSubscriptionResponse _subscription;
        private bool _connected;

        public NotificationReceiver(INotificationReceivingManager receivingManager, INotificationManager notificationManager, ILoggerService loggerService)
        {
            _receivingManager = receivingManager ?? throw new ArgumentNullException(nameof(receivingManager));
            _notificationManager = notificationManager;
            _logger = loggerService?.GetLogger(GetType());
            _envelopeHandler = OnEnvelopeReceived;

            if (_notificationManager != null)
            {
                _connected = _notificationManager.ConnectionState == ConnectionState.Connected;
                _notificationManager.ConnectionStateChanged += OnConnectionStateChanged;
            }
        }

        public event Action CommunicationEstablished;

        public event Action CommunicationLost;

        public ReadOnlyCollection<Type> RegisteredMessageTypes
        {
            get
            {
                lock (_lock)
                {
                    return _registrations.Select(r => r.MessageType).Distinct().ToList().AsReadOnly();
                }
            }
        }

        public IDisposable RegisterFor<T>(Action<T> callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            var registration = new Registration(typeof(T), message => callback((T)message));
            lock (_lock)
            {
                _registrations.Add(registration);
                if (_subscription == null)
                {
                    _subscription = _receivingManager.SubscribeToNotificationType(
                        new CategoryNotificationSubscriptionRequest<LegacyNotificationEnvelope>(NotificationContext.UseCase, _envelopeHandler));
                }
            }

            return new Unregistration(() => Unregister(registration));
        }

        public void Dispose()
        {
            if (_notificationManager != null)
            {
                _notificationManager.ConnectionStateChanged -= OnConnectionStateChanged;
            }

            lock (_lock)
            {
                _registrations.Clear();
                EndSubscription();
            }
        }

        private void Unregister(Registration registration)
        {
            lock (_lock)
            {
                if (_registrations.Remove(registration) && _registrations.Count == 0)
                {
                    EndSubscription();
                }
            }
        }

        private void EndSubscription()
        {
            if (_subscription != null)
            {
                _receivingManager.UnsubscribeFromNotificationType(_subscription);
                _subscription = null;
            }
        }

        private void OnEnvelopeReceived(object sender, NotificationEventArgs<LegacyNotificationEnvelope, string> args)
        {
            object message;
            try
            {
                message = args.NotificationDto?.OpenPayload();
            }
            catch (Exception e)
            {
                _logger?.Error($"The notification {args.NotificationDto?.PayloadType} could not be read.", e);
                return;
            }

            if (message == null)
            {
                return;
            }

            List<Registration> receivers;
            lock (_lock)
            {
                receivers = _registrations.Where(r => r.MessageType.IsInstanceOfType(message)).ToList();
            }

            foreach (var receiver in receivers)
            {
                try
                {
                    receiver.Callback(message);
                }
                catch (Exception e)
                {
                    // One failing callback must not keep the notification from the others.
                    _logger?.Error($"A callback for the notification {message.GetType()} failed.", e);
                }
            }
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            bool established = false, lost = false;
            lock (_lock)
            {
                if (args.ConnectionState == ConnectionState.Connected && !_connected)
                {
                    _connected = established = true;
                }
                else if (args.ConnectionState != ConnectionState.Connected && args.ConnectionState != ConnectionState.Connecting && _connected)
                {
                    _connected = false;
                    lost = true;
                }
            }

            if (established)
            {
                CommunicationEstablished?.Invoke();
            }

            if (lost)
            {
                CommunicationLost?.Invoke();
            }
        }

        private sealed class Registration
        {
            public Registration(Type messageType, Action<object> callback)
            {
                MessageType = messageType;
                Callback = callback;
            }

            public Type MessageType { get; }

            public Action<object> Callback { get; }
        }

        private sealed class Unregistration : IDisposable
        {
            private Action _unregister;

            public Unregistration(Action unregister)
            {
                _unregister = unregister;
            }

            public void Dispose()
            {
                System.Threading.Interlocked.Exchange(ref _unregister, null)?.Invoke();
            }
        }
    }
}
