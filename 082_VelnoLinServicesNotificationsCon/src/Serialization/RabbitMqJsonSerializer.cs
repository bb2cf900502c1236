/*
 * Converts messages to and from JSON text stored as UTF-16 bytes, so the sender and the receiver
 * must both use this serializer.
 */
namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Serialization;

using EasyNetQ;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;


internal class RabbitMqJsonSerializer : ISerializer
{
    /// <inheritdoc />
    public byte[] MessageToBytes(Type messageType, object message)
    {
        string jsonMessage = JsonConvert.SerializeObject(message);

        byte[] buffer = System.Text.Encoding.Unicode.GetBytes(jsonMessage);

        return buffer;
    }

    /// <inheritdoc />
    public object BytesToMessage(Type messageType, byte[] bytes)
    {
        string messageString = System.Text.Encoding.Unicode.GetString(bytes);

        // These settings apply only when reading. Types are never taken from the payload, and
        // ObjectCreationHandling.Replace makes members get new values rather than being merged
        // into objects that already exist.
        var jsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ContractResolver = new PrivateJsonContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        var result = JsonConvert.DeserializeObject(messageString, messageType, jsonSerializerSettings);

        // A JSON "null" payload is rejected here rather than returned.
        if (result is null)
            throw new InvalidOperationException("unable to de-serialize message");

        return result;
    }
}
