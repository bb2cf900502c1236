using System;
using System.IO;

namespace VelnoLin.Data.MediaManagement.Contracts
{
    /// <summary>
    /// A media file's content; it owns the stream and disposes it.
    /// </summary>
    public sealed class MediaData : IMediaData, IDisposable
    {
        /// <param name="data">The content, owned from now on.</param>
        /// <param name="fileName">A file name or a bare extension; only its extension is kept.</param>
        public MediaData(Stream data, string fileName)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
            // A bare extension such as ".dcm" is its own extension; "a.dcm" gives ".dcm".
            Extension = Path.GetExtension(fileName ?? string.Empty);
        }

        public Stream Data { get; }

        public string Extension { get; }

        public void Dispose() => Data.Dispose();
    }
}
