using System;
using System.IO;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.IO
{
    public static class MemoryStreamExtensions
    {
        /// <summary>
        /// Copies the rest of <paramref name="stream"/> into a new memory stream positioned at its
        /// start, then disposes <paramref name="stream"/>.
        /// </summary>
        public static MemoryStream ToMemoryStream(this Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var result = new MemoryStream();
            using (stream)
                stream.CopyTo(result);
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// The bytes of <paramref name="stream"/> from <paramref name="position"/> (a seekable stream is
        /// positioned there first; others are read from where they are) to its end. The stream stays open.
        /// </summary>
        public static byte[] ReadAllBytes(this Stream stream, long position)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (stream.CanSeek)
                stream.Position = position;
            using (var result = new MemoryStream())
            {
                stream.CopyTo(result);
                return result.ToArray();
            }
        }

        /// <summary>Asynchronous form of <see cref="ToMemoryStream"/>.</summary>
        public static async Task<MemoryStream> ToMemoryStreamAsync(this Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var result = new MemoryStream();
            using (stream)
                await stream.CopyToAsync(result).ConfigureAwait(false);
            result.Position = 0;
            return result;
        }
    }
}
