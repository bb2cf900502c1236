/*
 * Implements ISerializer with protobuf-net, using either a supplied type model or the library's
 * static default serializer for both directions.
 */
using System.IO;
using ProtoBuf.Meta;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf;

public class ProtobufSerializer :
    ISerializer
{
    private readonly TypeModel _typeModel;

    private readonly string _contentType;

    /// <summary>
    /// Without a type model, Deserialize and Serialize fall back to the static ProtoBuf.Serializer
    /// methods, which use the library's default model.
    /// </summary>
    public ProtobufSerializer(TypeModel typeModel = default)
    {
        _contentType = "application/x-protobuf";
        _typeModel = typeModel;
    }

    /// <inheritdoc />
    public string ContentType => _contentType;

    /// <inheritdoc />
    public T Deserialize<T>(Stream stream)
        => _typeModel is not null ?
            (T)_typeModel.Deserialize(stream, null, typeof(T)) :
            ProtoBuf.Serializer.Deserialize<T>(stream);

    /// <inheritdoc />
    public void Serialize<T>(Stream stream, T instance)
    {
        if (_typeModel is not null)
            _typeModel.Serialize(stream, instance);
        else ProtoBuf.Serializer.Serialize(stream, instance);
    }
}
