/*
 * Converts EasyNetQ messages to and from UTF-8 JSON bytes with Newtonsoft.Json, using either
 * default settings or settings the caller supplies.
 */
using System;
using System.Text;
using EasyNetQ;
using Newtonsoft.Json;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Serialization
{
    /// <summary>
    ///   Default JSON Serializer.
    /// </summary>
    public class RabbitMqJsonSerializer : ISerializer
    {
        public RabbitMqJsonSerializer()
        {
            // TypeNameHandling.None writes no type names into the JSON, so the reader must already
            // know messageType. ReferenceLoopHandling.Ignore skips a property that loops back into
            // an object being written instead of throwing.
            var serializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None, ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            _serializerSettings = serializerSettings;
        }

        public RabbitMqJsonSerializer(JsonSerializerSettings serializerSettings)
        {
            _serializerSettings = serializerSettings;
        }

        private readonly JsonSerializerSettings _serializerSettings;

        /// <inheritdoc />
        public byte[] MessageToBytes(Type messageType, object message)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message, messageType, _serializerSettings));
        }

        /// <inheritdoc />
        public object BytesToMessage(Type messageType, byte[] bytes)
        {
            return JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), messageType, _serializerSettings);
        }
    }
}
