using Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Contracts.Serializer
{
    public interface ISlidaSerializationContext<T>
    {
        ISlidaProtocolWrapper<T> PropocolWrapper { get; }
    }

    public interface ISlidaDeSerializationContext<T>
    {
        ISlidaProtocolUnWrapper<T> ProptocolUnWrapper { get; }
    }

    /// <summary>
    /// Turns tokens into their transfer form and back.
    /// </summary>
    public interface ISlidaTokenSerializer<T>
    {
        T Serialize(ISlidaToken token);

        /// <summary>
        /// The new() constraint lets the serializer create an empty token of the requested type and
        /// fill it from the source.
        /// </summary>
        TToken Deserialize<TToken>(T source) where TToken : ISlidaToken, new();

        /// <summary>
        /// Reads only the type of a serialized token, without building the token itself.
        /// </summary>
        TokenType GetTokenType(T content);
    }
}
