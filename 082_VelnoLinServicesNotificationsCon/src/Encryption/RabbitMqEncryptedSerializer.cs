/*
 * Turns message objects into JSON text, encodes that text as UTF-16 bytes and, when an encryptor
 * is supplied, encrypts the bytes; BytesToMessage undoes these steps in reverse order.
 */
namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Encryption;

using EasyNetQ;
using global::VelnoLin.Fundamentals.Cryptography.Encryption;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;


internal class RabbitMqEncryptedSerializer : ISerializer
{
    private readonly IDataEncryptor? _encryptor;

    public RabbitMqEncryptedSerializer(IDataEncryptor? encryptor)
    {
        _encryptor = encryptor;
    }

    /// <inheritdoc />
    public byte[] MessageToBytes(Type messageType, object message)
    {
        string jsonMessage = JsonConvert.SerializeObject(message);

        // Encoding.Unicode is UTF-16 little-endian, so both directions must use it; the JSON text
        // {} becomes four bytes.
        byte[] buffer = System.Text.Encoding.Unicode.GetBytes(jsonMessage);

        // With a null encryptor the encoded bytes pass through unchanged.
        return _encryptor is null ? buffer : _encryptor.Encrypt(buffer);
    }

    /// <inheritdoc />
    public object BytesToMessage(Type messageType, byte[] bytes)
    {
        string messageString = System.Text.Encoding.Unicode.GetString(_encryptor is null ? bytes : _encryptor.Decrypt(bytes));

        var jsonSerializerSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None,
            ContractResolver = new PrivateJsonContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        var result = JsonConvert.DeserializeObject(messageString, messageType, jsonSerializerSettings);

        // A payload whose JSON is the literal null deserializes to null, which is rejected instead
        // of returned.
        if (result is null)
            throw new InvalidOperationException("unable to de-serialize message");

        return result;
    }
}
