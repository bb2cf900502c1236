using System;
using VelnoLin.Business.Model.Contracts.EventBridge;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.Model.Events;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Events.Contracts;

namespace VelnoLin.Business.Model.EventBridge
{
    /// <summary>
    /// While started, every state change of the notification manager's connection is published as
    /// <see cref="ConnectionStateChangedEvent"/> (<see cref="EventConversions"/>), as the program's start does for its shell.
    /// </summary>
    public class BusinessEventBridge : IBusinessEventBridge
    {
        private readonly INotificationManager _notificationManager;
        private readonly IOwsEventAggregator _eventAggregator;
        /// <summary>
        /// One lock guards Start and Stop, so the handler is attached at most once; a repeated
        /// Start or Stop does nothing.
        /// </summary>
        private readonly object _sync = new object();
        private bool _started;

        public BusinessEventBridge(INotificationManager notificationManager, IOwsEventAggregator eventAggregator)
        {
            _notificationManager = notificationManager ?? throw new ArgumentNullException(nameof(notificationManager));
            _eventAggregator = eventAggregator ?? throw new ArgumentNullException(nameof(eventAggregator));
        }

        public void Start()
        {
            lock (_sync)
            {
                if (_started)
                {
                    return;
                }

                _notificationManager.ConnectionStateChanged += OnConnectionStateChanged;
                _started = true;
            }
        }

        public void Stop()
        {
            lock (_sync)
            {
                if (!_started)
                {
                    return;
                }

                _notificationManager.ConnectionStateChanged -= OnConnectionStateChanged;
                _started = false;
            }
        }

        private void OnConnectionStateChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            // Null arguments are dropped, not published.
            if (e == null)
            {
                return;
            }

            // Runs on whatever thread the notification manager raises its event on.
            _eventAggregator.GetEvent<ConnectionStateChangedEvent>().Publish(EventConversions.Convert(e));
        }
    }
}
