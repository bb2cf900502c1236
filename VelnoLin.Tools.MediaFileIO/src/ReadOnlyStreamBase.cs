using System;
using System.IO;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>
    /// Base of forward-only, read-only streams: derived classes implement <see cref="Stream.Read"/>;
    /// seeking, writing and the length are not supported.
    /// </summary>
    public abstract class ReadOnlyStreamBase : Stream
    {
        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException("The stream has no length");

        public override long Position
        {
            get => throw new NotSupportedException("The stream has no position");
            set => throw new NotSupportedException("The stream cannot seek");
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException("The stream cannot seek");

        public override void SetLength(long value) => throw new NotSupportedException("The stream is read-only");

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException("The stream is read-only");
    }
}
