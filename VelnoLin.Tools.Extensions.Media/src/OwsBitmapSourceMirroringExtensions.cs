using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// Mirrored copies of bitmaps and raster images. A flip about the vertical axis swaps left and
    /// right (<see cref="AxisAligned2DMirroring.Horizontal"/>), a flip about the horizontal axis swaps
    /// top and bottom (<see cref="AxisAligned2DMirroring.Vertical"/>). The copies keep the pixel
    /// format and the physical pixel size.
    /// </summary>
    public static class OwsBitmapSourceMirroringExtensions
    {
        /// <summary>The bitmap mirrored about its vertical axis (left and right swapped).</summary>
        public static OwsBitmapSource FlipVertical(this OwsBitmapSource source)
        {
            return Mirror(source, AxisAligned2DMirroring.Horizontal);
        }

        /// <summary>The bitmap mirrored about its horizontal axis (top and bottom swapped).</summary>
        public static OwsBitmapSource FlipHorizontal(this OwsBitmapSource source)
        {
            return Mirror(source, AxisAligned2DMirroring.Vertical);
        }

        /// <summary>The bitmap mirrored about both axes (turned by 180 degrees).</summary>
        public static OwsBitmapSource FlipHorizontalAndVertical(this OwsBitmapSource source)
        {
            return Mirror(source, AxisAligned2DMirroring.All);
        }

        /// <summary>
        /// The image mirrored as <paramref name="mirroring"/> says; rows of the result are unpadded.
        /// Images with less than a byte per pixel are not supported.
        /// </summary>
        public static OwsRasterImage Mirror(this IOwsRasterImage image, AxisAligned2DMirroring mirroring)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            var header = image.Header;
            if (header.Format.BitsPerPixel % 8 != 0)
            {
                throw new NotSupportedException($"Mirroring {header.Format} images (less than a byte per pixel) is not supported.");
            }

            int width = header.PixelWidth;
            int height = header.PixelHeight;
            int bytesPerPixel = header.Format.BitsPerPixel / 8;
            int stride = RasterImageHeader.ComputeStride(width, header.Format.BitsPerPixel);
            bool swapLeftRight = (mirroring & AxisAligned2DMirroring.Horizontal) != 0;
            bool swapTopBottom = (mirroring & AxisAligned2DMirroring.Vertical) != 0;

            var pixels = new byte[(long)stride * height];
            for (int y = 0; y < height; y++)
            {
                int sourceRow = swapTopBottom ? height - 1 - y : y;
                for (int x = 0; x < width; x++)
                {
                    int sourceColumn = swapLeftRight ? width - 1 - x : x;
                    Buffer.BlockCopy(image.PixelData, sourceRow * header.Stride + sourceColumn * bytesPerPixel,
                                     pixels, y * stride + x * bytesPerPixel, bytesPerPixel);
                }
            }

            var mirroredHeader = new RasterImageHeader(width, height, header.Format, header.PhysicalPixelSizeX, header.PhysicalPixelSizeY, stride);
            return new OwsRasterImage(mirroredHeader, pixels);
        }

        /// <summary>
        /// A bitmap of the image's pixels carrying its physical pixel size.
        /// </summary>
        public static OwsBitmapSource ToOwsBitmapSource(this IOwsRasterImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException(nameof(image));
            }

            var header = image.Header;
            var bitmap = BitmapSource.Create(header.PixelWidth, header.PixelHeight, 96, 96, header.Format, null, image.PixelData, header.Stride);
            return new OwsBitmapSource(bitmap, header.PhysicalPixelSizeX, header.PhysicalPixelSizeY);
        }

        private static OwsBitmapSource Mirror(OwsBitmapSource source, AxisAligned2DMirroring mirroring)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            return source.ToOwsRasterImage().Mirror(mirroring).ToOwsBitmapSource();
        }
    }
}
