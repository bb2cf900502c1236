/*
 * Reads one frame written by the matching compressor and expands it back, turning each three
 * packed bytes into four. The second and fourth bytes come back as values below 16, and the
 * trailing dataSize % 3 bytes are copied raw. It returns null when the source has no more frames,
 * so a caller can loop until it gets null.
 */
using System;
using System.IO;

namespace CompressionStream.Strategies
{
    public class ShiftEraseZeroesDecompressionStrategy : ISliceDecompressionStrategy
    {
        private readonly Stream _compressedSource;

        public ShiftEraseZeroesDecompressionStrategy(Stream compressedSource)
        {
            _compressedSource = compressedSource;
        }

        public Stream DecompressNextFrame()
        {
            var countBuffer = new byte[4];

            if (_compressedSource.ReadFull(countBuffer) == 0)
            {
                return null;
            }

            var dataSize = BitConverter.ToInt32(countBuffer, 0);
            // Rejects negative sizes before a buffer of that size is allocated. On seekable
            // sources it also rejects sizes larger than the bytes left.
            if (dataSize < 0 || (_compressedSource.CanSeek && dataSize > _compressedSource.Length - _compressedSource.Position))
            {
                throw new InvalidDataException("Invalid frame length.");
            }
            var otherByteCount = dataSize % 3;
            var compressedBuffer = new byte[dataSize];

            if (_compressedSource.ReadFull(compressedBuffer) == 0)
            {
                return null;
            }

            var uncompressedBuffer = new byte[4];
            var uncompressedStream = new MemoryStream();

            // For an 8-byte payload, groups at i = 0 and i = 3 give 8 bytes, then the last 2 raw
            // bytes follow, for 10 bytes in all.
            for (int i = 0; i < compressedBuffer.Length - 2; i += 3)
            {
                var c1 = compressedBuffer[i];
                var c2 = compressedBuffer[i + 1];
                var c3 = compressedBuffer[i + 2];

                uncompressedBuffer[0] = c1;
                uncompressedBuffer[1] = (byte) (c2 >> 4);
                uncompressedBuffer[2] = (byte) (((c2 << 4) & 0xf0) | ((c3 >> 4) & 0xf));
                uncompressedBuffer[3] = (byte) (c3 & 0xf);

                uncompressedStream.Write(uncompressedBuffer, 0, uncompressedBuffer.Length);
            }

            uncompressedStream.Write(compressedBuffer, compressedBuffer.Length - otherByteCount, otherByteCount);
            uncompressedStream.Position = 0;
            return uncompressedStream;
        }
    }
}
