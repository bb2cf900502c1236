/*
 * Packs a byte array into one length-prefixed frame. Each full group of four bytes becomes three
 * by dropping the high nibbles of the second and fourth bytes, and the one to three leftover bytes
 * are copied unchanged after the groups.
 */
using System;
using System.IO;

namespace CompressionStream.Strategies
{
    public class ShiftEraseZeroesCompressionStrategy : ISliceCompressionStrategy
    {
        public void CompressNextFrame(byte[] uncompressedSource, MemoryStream compressionSink)
        {
            var compressedBuffer = new byte[3];

            // For 10 input bytes, 2 groups give 6 packed bytes and 2 bytes remain, so the 4-byte
            // prefix holds 8 and the sink ends at 12 bytes.
            var fullGroupCount = (uncompressedSource.Length / 4) * 3;
            var otherByteCount = uncompressedSource.Length % 4;

            compressionSink.Write(BitConverter.GetBytes(fullGroupCount + otherByteCount), 0, 4);

            for (int i = 0; i < uncompressedSource.Length-3; i += 4)
            {
                var b1 = uncompressedSource[i];
                var b2 = uncompressedSource[i + 1];
                var b3 = uncompressedSource[i + 2];
                var b4 = uncompressedSource[i + 3];

                compressedBuffer[0] = b1;
                // The second packed byte holds b2's low nibble above b3's high nibble, and the
                // third holds b3's low nibble above b4's low nibble.
                compressedBuffer[1] = (byte) ((b2 << 4) | ((b3 >> 4) & 0xf));
                compressedBuffer[2] = (byte) (((b3 << 4) & 0xf0) | (b4 & 0xf));

                compressionSink.Write(compressedBuffer, 0, compressedBuffer.Length);
            }

            compressionSink.Write(uncompressedSource, uncompressedSource.Length- otherByteCount, otherByteCount);
            compressionSink.SetLength(fullGroupCount + otherByteCount + 4);
        }
    }
}
