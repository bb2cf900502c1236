using System;
using System.Windows.Media;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// The layout of a raster image's pixel data: size in pixels, pixel format, bytes per row
    /// (stride) and, where known, the physical size of a pixel in mm. Without a given stride the
    /// rows are taken as unpadded (width times bits per pixel, rounded up to whole bytes).
    /// </summary>
    public sealed class RasterImageHeader
    {
        public RasterImageHeader(int width, int height, PixelFormat pixelFormat,
                                 double? physicalPixelSizeX = null, double? physicalPixelSizeY = null, int? stride = null)
        {
            if (width < 0)
                throw new ArgumentOutOfRangeException(nameof(width), width, "The width cannot be negative.");
            if (height < 0)
                throw new ArgumentOutOfRangeException(nameof(height), height, "The height cannot be negative.");

            int minimalStride = ComputeStride(width, pixelFormat.BitsPerPixel);
            if (stride.HasValue && stride.Value < minimalStride)
                throw new ArgumentOutOfRangeException(nameof(stride), stride.Value, $"A row of {width} pixels needs at least {minimalStride} bytes.");

            PixelWidth = width;
            PixelHeight = height;
            Format = pixelFormat;
            PhysicalPixelSizeX = physicalPixelSizeX;
            PhysicalPixelSizeY = physicalPixelSizeY;
            Stride = stride ?? minimalStride;
        }

        public RasterImageHeader(int width, int height, PixelFormat pixelFormat, int stride,
                                 double? physicalPixelSizeX, double? physicalPixelSizeY)
            : this(width, height, pixelFormat, physicalPixelSizeX, physicalPixelSizeY, (int?)stride)
        {
        }

        public int PixelWidth { get; }

        public int PixelHeight { get; }

        public PixelFormat Format { get; }

        /// <summary>Bytes per row of pixel data.</summary>
        public int Stride { get; }

        public double? PhysicalPixelSizeX { get; }

        public double? PhysicalPixelSizeY { get; }

        /// <summary>Bytes of the whole pixel data (stride times height).</summary>
        public long ImageSizeInBytes => (long)Stride * PixelHeight;

        /// <summary>Bytes of an unpadded row of width pixels of bitsPerPixel each.</summary>
        public static int ComputeStride(int width, int bitsPerPixel) => (int)(((long)width * bitsPerPixel + 7) / 8);

        public override string ToString() => $"RasterImage {PixelWidth}x{PixelHeight} {Format}, stride {Stride}";
    }
}
