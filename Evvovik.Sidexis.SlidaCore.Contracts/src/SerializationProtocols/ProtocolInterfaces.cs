using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;

namespace Evvovik.Sidexis.SlidaCore.Contracts.SerializationProtocols
{
    /// <summary>
    /// Writes a token in a transfer protocol.
    /// </summary>
    public interface ISlidaProtocolWrapper<out T>
    {
        T Wrap(ISlidaToken token);
    }

    /// <summary>
    /// Reads a token from a transfer protocol.
    /// </summary>
    public interface ISlidaProtocolUnWrapper<T>
    {
        TResult UnWrap<TResult>(T source) where TResult : ISlidaToken, new();

        /// <summary>
        /// The part of the source that names the token type.
        /// </summary>
        T GetTokenType(T content);
    }
}
