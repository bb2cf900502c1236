using System;
using System.IO;

namespace VelnoLin.Business.Model.Contracts.ExternalMetadata
{
    /// <summary>
    /// A stream held by a metadata object; the metadata store keeps its content apart from the
    /// serialized object and puts it back on loading.
    /// </summary>
    public class SerializableStream
    {
        public SerializableStream()
        {
        }

        public SerializableStream(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; set; }

        public static explicit operator SerializableStream(Stream stream)
        {
            return stream == null ? null : new SerializableStream(stream);
        }

        public static explicit operator Stream(SerializableStream serializableStream)
        {
            return serializableStream?.Stream;
        }
    }

    /// <summary>
    /// Marks a metadata class that holds <see cref="SerializableStream"/> properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContainsSerializableStreamsAttribute : Attribute
    {
    }
}
