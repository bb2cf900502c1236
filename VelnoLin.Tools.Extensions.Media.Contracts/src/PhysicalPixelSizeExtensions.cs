using System;
using System.Windows.Media.Imaging;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Converts between a bitmap's resolution in dots per inch and the physical size of its pixels in millimetres.
    /// </summary>
    public static class PhysicalPixelSizeExtensions
    {
        private const double MillimetresPerInch = 25.4;

        /// <summary>
        /// The size of one pixel in millimetres at <paramref name="dpi"/> dots per inch.
        /// </summary>
        public static double ConvertDpiToMmPerPixel(this double dpi)
        {
            if (!(dpi > 0) || double.IsInfinity(dpi))
            {
                throw new ArgumentOutOfRangeException(nameof(dpi), dpi, "A resolution must be a positive number of dots per inch.");
            }

            return MillimetresPerInch / dpi;
        }

        /// <summary>
        /// The horizontal size of the bitmap's pixels in millimetres, from its horizontal resolution; null when the
        /// bitmap has no usable resolution.
        /// </summary>
        public static double? GetPhysicalPixelSizeX(this BitmapSource bitmap)
        {
            if (bitmap == null) throw new ArgumentNullException(nameof(bitmap));
            return bitmap.DpiX > 0 && !double.IsInfinity(bitmap.DpiX) ? bitmap.DpiX.ConvertDpiToMmPerPixel() : (double?)null;
        }

        /// <summary>
        /// The vertical size of the bitmap's pixels in millimetres, from its vertical resolution; null when the
        /// bitmap has no usable resolution.
        /// </summary>
        public static double? GetPhysicalPixelSizeY(this BitmapSource bitmap)
        {
            if (bitmap == null) throw new ArgumentNullException(nameof(bitmap));
            return bitmap.DpiY > 0 && !double.IsInfinity(bitmap.DpiY) ? bitmap.DpiY.ConvertDpiToMmPerPixel() : (double?)null;
        }
    }
}
