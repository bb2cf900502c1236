using System.IO;

namespace VelnoLin.Tools.Extensions.WebApi.Serialization.Json
{
    /// <summary>
    /// Implements a JSON serializer. 
    /// </summary>
    public class JsonSerializer : ISerializer
    {
        private readonly Newtonsoft.Json.JsonSerializer _serializer;
        private readonly string contentType = "application/json";

        /// <summary>
        /// Creates a new JsonSerializer.
        /// </summary>
        /// <param name="serializer">The optional JsonSerializer instance to use.</param>
        public JsonSerializer(Newtonsoft.Json.JsonSerializer serializer = default)
        {
            // A null argument falls back to Newtonsoft's default serializer, so callers may omit
            // it.
            _serializer = serializer ?? Newtonsoft.Json.JsonSerializer.CreateDefault();
        }

        /// <inheritdoc />
        public string ContentType => contentType;

        /// <inheritdoc />
        public T Deserialize<T>(Stream stream)
        {
            // Disposing the readers also disposes the caller's stream, so it cannot be read again
            // after this call.
            using var streamReader = new StreamReader(stream);
            using var jsonTextReader = new Newtonsoft.Json.JsonTextReader(streamReader);
            return _serializer.Deserialize<T>(jsonTextReader);

        }

        /// <inheritdoc />
        public void Serialize<T>(Stream stream, T instance)
        {
            // Disposing the writer flushes the buffered JSON into the stream; the stream is left
            // open, as SerializeToStreamContent rewinds and sends it afterwards.
            using var streamWriter = new StreamWriter(stream, new System.Text.UTF8Encoding(false), 1024, leaveOpen: true);
            using var jsonWriter = new Newtonsoft.Json.JsonTextWriter(streamWriter);

            _serializer.Serialize(jsonWriter, instance);
        }
    }
}
