using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.IO
{
    /// <summary>
    /// Extension methods for reading streams to their end.
    /// </summary>
    public static class StreamExtensions
    {
        private const int BufferSize = 81920;

        /// <summary>
        /// Reads the stream from its current position to its end and returns the bytes read.
        /// </summary>
        public static async Task<byte[]> ReadAllBytesAsync(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var memoryStream = new MemoryStream())
            {
                await stream.CopyToAsync(memoryStream, BufferSize).ConfigureAwait(false);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Reads the stream from its current position to its end as text; the encoding is taken
        /// from a byte order mark, else UTF-8. The stream is left open.
        /// </summary>
        public static async Task<string> ReadAsStringAsync(this Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }
    }
}
