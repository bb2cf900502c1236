/*
 * Wraps a notification as an EasyNetQ message and attaches routing metadata as message headers.
 * The constructors differ only in which headers they write: the module, an optional subscription
 * number and the sender's client id, the module alone, or none.
 */
using EasyNetQ;
using VelnoLin.Services.Notifications.Contract;
using System;
using System.Collections.Concurrent;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    /// <summary>
    /// A specialized EasyNetQ <see cref="IMessage{T}"/> class wrapping our own notification object, <see
    ///     cref="INotification"/>.
    /// </summary>
    public partial class RabbitMqMessage : IMessage<INotification>
    {
        private MessageProperties _properties;
        private readonly INotification _body;

        public RabbitMqMessage(INotification body, string moduleName, int? subscriptionNumber, string clientIdSender)
        {
            _body = body;
            _properties = new MessageProperties();
            // Headers gets a new dictionary before any key is written, so each message has its own
            // header set.
            _properties.Headers = new ConcurrentDictionary<string, object>();
            _properties.Headers["Module"] = moduleName;

            // When no subscription number is given, its header key is left out entirely rather
            // than set to null.
            if (subscriptionNumber.HasValue)
            {
                _properties.Headers["SubscriptionNumber"] = subscriptionNumber;
            }

            _properties.Headers["ClientIdSender"] = clientIdSender;
        }

        public RabbitMqMessage(INotification body, string moduleName)
        {
            _body = body;
            _properties = new MessageProperties();
            _properties.Headers = new ConcurrentDictionary<string, object>();
            _properties.Headers["Module"] = moduleName;
        }

        /// <summary>
        /// No header keys are written here.
        /// </summary>
        public RabbitMqMessage(INotification body)
        {
            _body = body;
            _properties = new MessageProperties();
        }

        public INotification Body => _body;
        public MessageProperties Properties => _properties;
        /// <summary>
        /// Reports the body's runtime type, not INotification.
        /// </summary>
        public Type MessageType => Body.GetType();

        public object GetBody() => Body;
    }
}
