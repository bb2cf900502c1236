// Stands in for the message types of the older EasyNetQ API (IMessage, IMessage<T>, Message<T>,
// MessageProperties, MessageReceivedInfo, ISerializer, ConnectionBlockedEventArgs hand-over).
using System;
using System.Collections.Generic;

namespace EasyNetQ
{
    /// <summary>Turns message bodies into bytes and back.</summary>
    public interface ISerializer
    {
        byte[] MessageToBytes(Type messageType, object message);

        object BytesToMessage(Type messageType, byte[] bytes);
    }

    public interface IMessage
    {
        MessageProperties Properties { get; }

        /// <summary>The type the body is serialized as; it travels in the AMQP type property.</summary>
        Type MessageType { get; }

        object GetBody();
    }

    public interface IMessage<out T> : IMessage
    {
        T Body { get; }
    }

    /// <summary>A received (or built) message.</summary>
    public class Message<T> : IMessage<T>
    {
        public Message(T body, MessageProperties properties, Type messageType)
        {
            Body = body;
            Properties = properties ?? new MessageProperties();
            MessageType = messageType ?? typeof(T);
        }

        public Message(T body)
            : this(body, new MessageProperties(), body?.GetType() ?? typeof(T))
        {
        }

        public T Body { get; }

        public MessageProperties Properties { get; }

        public Type MessageType { get; }

        public object GetBody() => Body;
    }

    /// <summary>
    /// The AMQP properties of a message. Header values sent as strings arrive as UTF-8 byte arrays.
    /// </summary>
    public class MessageProperties
    {
        public IDictionary<string, object> Headers { get; set; } = new Dictionary<string, object>();

        public string ContentType { get; set; }

        public string CorrelationId { get; set; }

        public string MessageId { get; set; }

        /// <summary>1 non-persistent, 2 persistent.</summary>
        public byte DeliveryMode { get; set; } = 2;

        /// <summary>The serialized message type name.</summary>
        public string Type { get; set; }
    }

    /// <summary>Where and how a message was delivered.</summary>
    public class MessageReceivedInfo
    {
        public MessageReceivedInfo(string consumerTag, ulong deliverTag, bool redelivered, string exchange, string routingKey, string queue)
        {
            ConsumerTag = consumerTag;
            DeliverTag = deliverTag;
            Redelivered = redelivered;
            Exchange = exchange;
            RoutingKey = routingKey;
            Queue = queue;
        }

        public string ConsumerTag { get; }

        public ulong DeliverTag { get; }

        public bool Redelivered { get; }

        public string Exchange { get; }

        public string RoutingKey { get; }

        public string Queue { get; }
    }
}
