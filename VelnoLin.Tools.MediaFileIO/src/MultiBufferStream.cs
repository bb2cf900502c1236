using System;
using System.Collections.Generic;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Reads several buffers one after the other as one forward-only stream (the buffers are not copied).</summary>
    public class MultiBufferStream : ReadOnlyStreamBase
    {
        private readonly IList<byte[]> _buffers;
        private int _bufferIndex;
        private int _offsetInBuffer;

        public MultiBufferStream(IList<byte[]> buffers)
        {
            _buffers = buffers ?? throw new ArgumentNullException(nameof(buffers));
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (count > 0 && _bufferIndex < _buffers.Count)
            {
                var current = _buffers[_bufferIndex] ?? new byte[0];
                int available = current.Length - _offsetInBuffer;
                if (available <= 0)
                {
                    _bufferIndex++;
                    _offsetInBuffer = 0;
                    continue;
                }
                int n = Math.Min(available, count);
                Buffer.BlockCopy(current, _offsetInBuffer, buffer, offset, n);
                _offsetInBuffer += n;
                offset += n;
                count -= n;
                total += n;
            }
            return total;
        }
    }
}
