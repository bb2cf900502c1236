using System;
using System.Collections.Generic;
using VelnoLin.Services.NotificationService.Contracts;
using Evvovik.Api.Common.V2.CoreServices;

namespace Evvovik.Api.Common.V2.Internal.CoreServices
{
    /// <summary>
    /// Hands add-ons the application's notification receiver and sender: registrations made through it end when it is
    /// disposed.
    /// </summary>
    internal class NotificationClientAdapter : INotificationClient
    {
        private readonly INotificationReceiver _receiver;
        private readonly INotificationSender _sender;
        private readonly List<IDisposable> _registrations = new List<IDisposable>();

        public NotificationClientAdapter(INotificationReceiver receiver, INotificationSender sender)
        {
            _receiver = receiver ?? throw new ArgumentNullException(nameof(receiver));
            _sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public Guid ClientGuid => _sender.ClientGuid;

        /// <summary>
        /// Handlers go straight to the receiver and are not removed by Dispose.
        /// </summary>
        public event Action CommunicationEstablished
        {
            add => _receiver.CommunicationEstablished += value;
            remove => _receiver.CommunicationEstablished -= value;
        }

        public event Action CommunicationLost
        {
            add => _receiver.CommunicationLost += value;
            remove => _receiver.CommunicationLost -= value;
        }

        public IDisposable RegisterFor<T>(Action<T> callback)
        {
            // The caller gets the same handle that is kept here; disposing it early leaves it in
            // the list until Dispose.
            var registration = _receiver.RegisterFor(callback);
            lock (_registrations)
            {
                _registrations.Add(registration);
            }

            return registration;
        }

        public void Inform(object notification)
        {
            _sender.Inform(notification);
        }

        public void Dispose()
        {
            lock (_registrations)
            {
                foreach (var registration in _registrations)
                {
                    registration.Dispose();
                }

                // After Dispose the adapter still works; later registrations are tracked again.
                _registrations.Clear();
            }
        }
    }
}
