using System.IO;

namespace CompressionStream.Strategies
{
    internal static class StreamReadExtensions
    {
        /// <summary>
        /// Reads until the buffer is full or the source ends, as a network stream may return fewer
        /// bytes per read; returns the count read.
        /// </summary>
        public static int ReadFull(this Stream source, byte[] buffer)
        {
            int total = 0, read;
            while (total < buffer.Length && (read = source.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            return total;
        }
    }
}
