using ProtoBuf.Meta;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Protobuf
{
    /// <summary>
    /// A contract for providing the default type model.
    /// </summary>
    public interface IProtobufTypeModelProvider
    {
        /// <summary>
        /// Get the default type model from outside of the serializer context.
        /// </summary>
        /// <remarks>
        /// May interfer with how a controller produces depending on which default type model is used for serialization and deserialization.
        /// </remarks>
        TypeModel GetDefault();
    }
}
