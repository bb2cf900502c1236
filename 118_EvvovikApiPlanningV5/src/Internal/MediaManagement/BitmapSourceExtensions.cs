using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    internal static class BitmapSourceExtensions
    {
        /// <summary>
        /// The image laid over the given background color: (partly) transparent pixels take that color in the
        /// measure of their transparency. The result is opaque (Bgr32) and frozen.
        /// </summary>
        public static BitmapSource ReplaceTransparency(this BitmapSource bitmapSource, Color color)
        {
            var source = new FormatConvertedBitmap(bitmapSource, PixelFormats.Pbgra32, null, 0);
            int width = source.PixelWidth, height = source.PixelHeight, stride = width * 4;
            var pixels = new byte[stride * height];
            source.CopyPixels(pixels, stride, 0);

            for (var i = 0; i < pixels.Length; i += 4)
            {
                // Premultiplied: channel + background * (1 - alpha).
                var transparency = 255 - pixels[i + 3];
                pixels[i] = (byte)(pixels[i] + (color.B * transparency / 255));
                pixels[i + 1] = (byte)(pixels[i + 1] + (color.G * transparency / 255));
                pixels[i + 2] = (byte)(pixels[i + 2] + (color.R * transparency / 255));
                pixels[i + 3] = 255;
            }

            var result = BitmapSource.Create(width, height, bitmapSource.DpiX, bitmapSource.DpiY, PixelFormats.Bgr32, null, pixels, stride);
            result.Freeze();
            return result;
        }
    }
}
