using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace VelnoLin.Tools.Extensions.WebApi.Services
{
    /// <summary>
    /// A forward-only, read-only view of a response body that owns the response it came from:
    /// disposing the stream disposes the response, so callers that take the stream need not keep
    /// the response message.
    /// </summary>
    public sealed class OwsReadOnceStream : Stream
    {
        private readonly Stream _inner;
        private HttpResponseMessage _owner;

        public OwsReadOnceStream(Stream inner, HttpResponseMessage owner)
        {
            // The stream is required; the owning response may be null, in which case disposal only
            // closes the stream.
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _owner = owner;
        }

        public override bool CanRead => _inner.CanRead;

        /// <summary>
        /// A forward-only stream cannot report a length or position, so those members throw.
        /// </summary>
        public override bool CanSeek => false;

        public override bool CanWrite => false;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count) => _inner.Read(buffer, offset, count);

        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken) => _inner.ReadAsync(buffer, offset, count, cancellationToken);

        public override int ReadByte() => _inner.ReadByte();

        /// <summary>
        /// The copy is forwarded so the inner stream's own copy routine is used.
        /// </summary>
        public override Task CopyToAsync(Stream destination, int bufferSize, CancellationToken cancellationToken) => _inner.CopyToAsync(destination, bufferSize, cancellationToken);

        /// <summary>
        /// Nothing is ever written, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        /// <summary>
        /// The body stream is closed before the response that owns it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
                _owner?.Dispose();
                // Clearing the owner makes a second Dispose skip the response.
                _owner = null;
            }

            base.Dispose(disposing);
        }
    }
}
