/*
 * Adds encryption to JSON serialization of RabbitMQ messages: outgoing messages are serialized to
 * JSON bytes and then encrypted, and incoming bytes are decrypted and then deserialized, so each
 * direction runs the other's steps in reverse order.
 */
using System;
using EasyNetQ;
using VelnoLin.Fundamentals.Cryptography.Encryption;
using VelnoLin.Services.Notifications.Connector.RabbitMq.Serialization;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq.Encryption;

/// <summary>
/// A class to provide both serializing and encryption for use with RabbitMQ.
/// </summary>
public class RabbitMqEncryptedSerializer : ISerializer
{
    private readonly RabbitMqJsonSerializer _serializer;
    private readonly IDataEncryptor _encryptor;

    public RabbitMqEncryptedSerializer(IDataEncryptor encryptor)
    {
        // The JSON serializer is created here rather than passed in, so only the encryptor can be
        // swapped.
        _serializer = new RabbitMqJsonSerializer();
        _encryptor = encryptor;
    }

    /// <inheritdoc />
    public object BytesToMessage(Type messageType, byte[] bytes)
    {
        // Decrypt first, because the bytes received are the encrypted output of MessageToBytes,
        // not JSON.
        var jsonBytes = _encryptor.Decrypt(bytes);
        return _serializer.BytesToMessage(messageType, jsonBytes);
    }

    /// <inheritdoc />
    public byte[] MessageToBytes(Type messageType, object message)
    {
        // Serializing before encrypting mirrors BytesToMessage, so a message round-trips through
        // both methods.
        var jsonBytes = _serializer.MessageToBytes(messageType, message);
        return _encryptor.Encrypt(jsonBytes);
    }
}
