using System;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Pixel data in memory with its header. Rotations by multiples of 90 degrees are exact pixel
    /// rearrangements; other angles are not supported.
    /// </summary>
    public class OwsRasterImage : IOwsRasterImage
    {
        public OwsRasterImage(RasterImageHeader header, byte[] pixelData)
        {
            Header = header ?? throw new ArgumentNullException(nameof(header));
            PixelData = pixelData ?? throw new ArgumentNullException(nameof(pixelData));

            // A longer buffer is accepted; only the first ImageSizeInBytes bytes are needed.
            if (pixelData.LongLength < header.ImageSizeInBytes)
                throw new ArgumentException($"{header} needs {header.ImageSizeInBytes} bytes of pixel data, but {pixelData.LongLength} are given.", nameof(pixelData));
        }

        public RasterImageHeader Header { get; }

        public byte[] PixelData { get; }

        public double? PixelSizeX => Header.PhysicalPixelSizeX;

        public double? PixelSizeY => Header.PhysicalPixelSizeY;

        /// <summary>
        /// At least 1, so formats with less than a byte per pixel still copy one byte.
        /// </summary>
        private int BytesPerPixel => Math.Max(1, Header.Format.BitsPerPixel / 8);

        public bool IsValidPosition(int x, int y) => x >= 0 && y >= 0 && x < Header.PixelWidth && y < Header.PixelHeight;

        public int GetPixelIndex(int x, int y)
        {
            if (!IsValidPosition(x, y))
                throw new ArgumentOutOfRangeException(nameof(x), $"({x}, {y}) lies outside the {Header.PixelWidth}x{Header.PixelHeight} image.");

            // Rows may be padded, so the row offset uses Stride rather than the width. For
            // example, with stride 1024 and 3 bytes per pixel, (10, 2) is at 2 * 1024 + 30 = 2078.
            return y * Header.Stride + x * BytesPerPixel;
        }

        public OwsPixel GetPixel(int x, int y)
        {
            var pixelData = new byte[BytesPerPixel];
            Buffer.BlockCopy(PixelData, GetPixelIndex(x, y), pixelData, 0, pixelData.Length);
            return new OwsPixel(Header.Format, pixelData);
        }

        /// <summary>
        /// The image turned clockwise by angle degrees (negative turns counterclockwise); throws
        /// NotSupportedException unless angle is a multiple of 90. Rows of the result are unpadded.
        /// </summary>
        public IOwsRasterImage Rotate(double angle)
        {
            // The tolerance absorbs floating-point error in angles that are meant as multiples of
            // 90.
            double quarterTurns = angle / 90.0;
            if (Math.Abs(quarterTurns - Math.Round(quarterTurns)) > 1e-9)
                throw new NotSupportedException($"Only rotations by multiples of 90 degrees are supported, not {angle}.");

            // Normalizes to 0..3 clockwise quarter turns even for negative angles: -90 gives -1 %
            // 4 = -1, then (-1 + 4) % 4 = 3. 450 gives 1.
            int turns = (int)(((long)Math.Round(quarterTurns) % 4 + 4) % 4);
            if (turns == 0)
                return this;
            if (Header.Format.BitsPerPixel % 8 != 0)
                throw new NotSupportedException($"Rotating {Header.Format} images (less than a byte per pixel) is not supported.");

            int width = Header.PixelWidth;
            int height = Header.PixelHeight;
            int bytesPerPixel = BytesPerPixel;
            bool swapsSides = turns % 2 == 1;
            int newWidth = swapsSides ? height : width;
            int newHeight = swapsSides ? width : height;
            int newStride = newWidth * bytesPerPixel;
            var rotated = new byte[(long)newStride * newHeight];

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int newX, newY;
                    switch (turns)
                    {
                        // Clockwise: in a 4x3 image the top-left pixel (0, 0) moves to (2, 0), the
                        // top-right corner of the 3x4 result.
                        case 1: newX = height - 1 - y; newY = x; break;
                        case 2: newX = width - 1 - x; newY = height - 1 - y; break;
                        default: newX = y; newY = width - 1 - x; break;
                    }

                    Buffer.BlockCopy(PixelData, y * Header.Stride + x * bytesPerPixel, rotated, newY * newStride + newX * bytesPerPixel, bytesPerPixel);
                }
            }

            // The physical pixel sizes swap together with the sides, so a quarter turn keeps each
            // pixel's real dimensions.
            var header = new RasterImageHeader(newWidth, newHeight, Header.Format,
                                               swapsSides ? Header.PhysicalPixelSizeY : Header.PhysicalPixelSizeX,
                                               swapsSides ? Header.PhysicalPixelSizeX : Header.PhysicalPixelSizeY,
                                               newStride);
            return new OwsRasterImage(header, rotated);
        }
    }
}
