/*
 * Reads frames stored as an 8-byte length followed by a Windows Media Photo image. It decodes the
 * image's first frame and returns its pixels as a read-only stream, or null once the source is
 * exhausted.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace CompressionStream.Strategies
{
    public class WmpBitmapDecoderStrategy : ISliceDecompressionStrategy
    {
        private readonly Stream _compressedSource;

        public WmpBitmapDecoderStrategy(Stream compressedSource)
        {
            _compressedSource = compressedSource;
        }

        public Stream DecompressNextFrame()
        {
            var countBuffer = new byte[8];

            if (_compressedSource.ReadFull(countBuffer) == 0)
            {
                return null;
            }

            var byteOffset = BitConverter.ToInt64(countBuffer, 0);
            // The length must fit an int-sized array and, when the source is seekable, the bytes
            // that remain.
            if (byteOffset < 0 || byteOffset > int.MaxValue || (_compressedSource.CanSeek && byteOffset > _compressedSource.Length - _compressedSource.Position))
            {
                throw new InvalidDataException("Invalid frame length.");
            }
            var buffer = new byte[byteOffset];

            if (_compressedSource.ReadFull(buffer) == 0)
            {
                return null;
            }

            var frame = new WmpBitmapDecoder(new MemoryStream(buffer, false), BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.None).Frames[0];
            var bitsPerPixel = frame.Format.BitsPerPixel;
            // Rows are packed with no padding and use whole bytes per pixel, so 16 bits per pixel
            // at width 512 gives a 1024-byte stride.
            int stride = ((bitsPerPixel + 7) / 8 )* frame.PixelWidth;
            byte[] pixelByteArray = new byte[frame.PixelHeight * stride];
            frame.CopyPixels(pixelByteArray, stride, 0);
            return new MemoryStream(pixelByteArray, false);
        }
    }
}
