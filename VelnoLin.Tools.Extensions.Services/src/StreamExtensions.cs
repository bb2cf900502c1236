using System;
using System.IO;

namespace VelnoLin.Tools.Extensions.Services
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Reads <paramref name="stream"/> from its current position to its end into a new array.
        /// </summary>
        public static byte[] ToArray(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Reads exactly <paramref name="length"/> bytes from the current position of
        /// <paramref name="stream"/> into a new array. Throws <see cref="EndOfStreamException"/>
        /// when the stream ends before that many bytes were read.
        /// </summary>
        public static byte[] ToArray(this Stream stream, int length)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(length), length, "The length must not be negative.");
            }

            var buffer = new byte[length];
            var offset = 0;
            while (offset < length)
            {
                var read = stream.Read(buffer, offset, length - offset);
                if (read == 0)
                {
                    throw new EndOfStreamException($"The stream ended after {offset} of {length} bytes.");
                }

                offset += read;
            }

            return buffer;
        }
    }
}
