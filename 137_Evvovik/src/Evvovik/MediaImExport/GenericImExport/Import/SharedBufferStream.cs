/*
 * Serves a read-once stream from a buffer borrowed from a BufferHolder. The first Read claims the
 * shared buffer, and the supplied fill function writes into it and returns how many bytes are
 * valid. Later reads copy forward from that data, and disposing releases the claim so another
 * stream can use the buffer.
 */
using Evvovik.MediaImExport.GenericImExport.Contracts;
using System;
using System.Linq;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaImExport.GenericImExport.Import
{
    internal class SharedBufferStream : ReadOnlyStreamBase, IReadOnceStream
    {
        private readonly Func<byte[], int> _bufferFillFunc;
        private readonly BufferHolder _bufferHolder;

        private int _currentIndex;
        private int _length;
        private byte[] _sourceBuffer;

        public SharedBufferStream(BufferHolder bufferHolder, Func<byte[], int> bufferFillFunc)
        {
            _bufferHolder = bufferHolder;
            _bufferFillFunc = bufferFillFunc;

            _currentIndex = 0;
        }

        /// <summary>
        /// True only after the buffer was filled and every valid byte has been copied out; before
        /// the first Read it is false even for empty content.
        /// </summary>
        public bool IsRead()
        {
            if (_sourceBuffer == null) return false;
            return _length == _currentIndex;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_sourceBuffer == null)
            {
                _sourceBuffer = _bufferHolder.ClaimBuffer(this);
                _length = _bufferFillFunc(_sourceBuffer);
            }

            var remaining = _length - _currentIndex;
            if (remaining == 0)
            {
                return 0;
            }

            // With 10 valid bytes, a position of 8 and a count of 5, only 2 bytes are copied and
            // the position reaches 10.
            var bytesRead = Math.Min(count, remaining);

            Array.Copy(_sourceBuffer, _currentIndex, buffer, offset, bytesRead);
            _currentIndex += bytesRead;

            return bytesRead;
        }

        public override string ToString()
        {
            return string.Format("Type: {0}, Id: {1}, Length: {2}, Position: {3}", GetType().Name, GetHashCode(), _length, _currentIndex);
        }

        protected override void Dispose(bool disposing)
        {
            if (_sourceBuffer != null)
            {
                _bufferHolder.ReleaseBuffer(this);
            }
        }
    }
}
