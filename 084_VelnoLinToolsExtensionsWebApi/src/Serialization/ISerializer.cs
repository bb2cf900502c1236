using System.IO;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization
{
    /// <summary>
    /// Performs serialization operations on http request/response content streams.
    /// </summary>
    public interface ISerializer
    {
        /// <summary>
        /// The <c>Content-Type</c> of the serialized content.
        /// </summary>
        /// <remarks>The <c>Content-Encoding</c> type will be inferred by the serializer's implementation.</remarks>
        string ContentType { get; }

        /// <summary>
        /// Serialize an instance of T.
        /// </summary>
        /// <param name="stream"><see cref="Stream"/> wrapper over an HTTP body stream.</param>
        void Serialize<T>(Stream stream, T instance);
        
        /// <summary>
        /// Deserialize an instance of T.
        /// </summary>
        /// <param name="stream"><see cref="Stream"/> wrapper over an HTTP body stream.</param>
        T Deserialize<T>(Stream stream);
    }
}
