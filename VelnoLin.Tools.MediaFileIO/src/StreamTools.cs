using System;
using System.IO;

namespace VelnoLin.Tools.MediaFileIO
{
    public static class StreamTools
    {
        /// <summary>
        /// Copies the rest of the stream (from its current position) into a new memory stream
        /// positioned at its start. A memory stream is copied as well, so the caller owns the result.
        /// </summary>
        public static MemoryStream LoadIntoMemoryStream(this Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            var result = stream.CanSeek ? new MemoryStream((int)Math.Max(0, Math.Min(int.MaxValue, stream.Length - stream.Position))) : new MemoryStream();
            stream.CopyTo(result);
            result.Position = 0;
            return result;
        }
    }
}
