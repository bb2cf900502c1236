using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Media
{
    /// <summary>
    /// A bitmap source that carries the physical size of its pixels (mm), so it can be turned into
    /// an <see cref="OwsRasterImage"/> with a complete header.
    /// </summary>
    public class OwsBitmapSource : BitmapSource
    {
        private BitmapSource _source;

        public OwsBitmapSource(BitmapSource source, double? pixelSizeX, double? pixelSizeY)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // A frozen source can be read from any thread, as the export workers do.
            _source = source.IsFrozen || !source.CanFreeze ? source : (BitmapSource)source.GetAsFrozen();
            PixelSizeX = pixelSizeX;
            PixelSizeY = pixelSizeY;
        }

        protected OwsBitmapSource()
        {
        }

        /// <summary>Physical pixel width in mm, when known.</summary>
        public double? PixelSizeX { get; private set; }

        /// <summary>Physical pixel height in mm, when known.</summary>
        public double? PixelSizeY { get; private set; }

        public override int PixelWidth => _source.PixelWidth;

        public override int PixelHeight => _source.PixelHeight;

        public override double DpiX => _source.DpiX;

        public override double DpiY => _source.DpiY;

        public override PixelFormat Format => _source.Format;

        public override BitmapPalette Palette => _source.Palette;

        public override void CopyPixels(Int32Rect sourceRect, Array pixels, int stride, int offset)
        {
            _source.CopyPixels(sourceRect, pixels, stride, offset);
        }

        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            _source.CopyPixels(pixels, stride, offset);
        }

        public override void CopyPixels(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            _source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        /// <summary>
        /// Copies the pixels into an <see cref="OwsRasterImage"/> with unpadded rows, keeping the
        /// pixel format and the physical pixel size.
        /// </summary>
        public OwsRasterImage ToOwsRasterImage()
        {
            var stride = RasterImageHeader.ComputeStride(PixelWidth, Format.BitsPerPixel);
            var pixelData = new byte[(long)stride * PixelHeight];
            CopyPixels(pixelData, stride, 0);

            var header = new RasterImageHeader(PixelWidth, PixelHeight, Format, PixelSizeX, PixelSizeY, stride);
            return new OwsRasterImage(header, pixelData);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new OwsBitmapSource();
        }

        protected override void CloneCore(Freezable source)
        {
            base.CloneCore(source);
            CopyFrom((OwsBitmapSource)source);
        }

        protected override void CloneCurrentValueCore(Freezable source)
        {
            base.CloneCurrentValueCore(source);
            CopyFrom((OwsBitmapSource)source);
        }

        protected override void GetAsFrozenCore(Freezable source)
        {
            base.GetAsFrozenCore(source);
            CopyFrom((OwsBitmapSource)source);
        }

        protected override void GetCurrentValueAsFrozenCore(Freezable source)
        {
            base.GetCurrentValueAsFrozenCore(source);
            CopyFrom((OwsBitmapSource)source);
        }

        private void CopyFrom(OwsBitmapSource source)
        {
            _source = source._source;
            PixelSizeX = source.PixelSizeX;
            PixelSizeY = source.PixelSizeY;
        }
    }
}
