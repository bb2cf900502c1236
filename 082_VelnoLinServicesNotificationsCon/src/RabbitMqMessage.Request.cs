using System;
using System.Collections.Concurrent;
using EasyNetQ;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    public partial class RabbitMqMessage
    {
        /// <summary>
        /// Wraps the notification of a publish request. The headers carry what the receiving
        /// subscriptions read back: the sender's client id, the tracking id (as the Guid's bytes)
        /// and the scope selection (as its number), the last two only when the request has them.
        /// </summary>
        public RabbitMqMessage(PublishNotificationRequest request, string clientIdSender)
        {
            _body = request.Notification;
            _properties = new MessageProperties();
            _properties.Headers = new ConcurrentDictionary<string, object>();
            _properties.Headers["ClientIdSender"] = clientIdSender ?? string.Empty;

            if (request.TrackingId.HasValue)
                _properties.Headers["TrackingId"] = request.TrackingId.Value.ToByteArray();

            if (request.ScopeSelection.HasValue)
                _properties.Headers["ScopeSelection"] = (int)request.ScopeSelection.Value;
        }
    }
}
