using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Converts between WPF pixel formats and <see cref="PixelColorFormat"/>.
    /// </summary>
    public static class PixelFormatExtensions
    {
        /// <summary>
        /// Pairs rather than a dictionary, searched in both directions; each of the sixteen keys
        /// and each value appears once, so the two conversions agree.
        /// </summary>
        private static readonly KeyValuePair<PixelFormat, PixelColorFormat>[] Map =
        {
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.BlackWhite, PixelColorFormat.BlackWhite),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Gray2, PixelColorFormat.Gray2),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Gray4, PixelColorFormat.Gray4),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Gray8, PixelColorFormat.Gray8),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Gray16, PixelColorFormat.Gray16),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Indexed1, PixelColorFormat.Indexed1),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Indexed2, PixelColorFormat.Indexed2),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Indexed4, PixelColorFormat.Indexed4),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Indexed8, PixelColorFormat.Indexed8),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Rgb24, PixelColorFormat.Rgb24),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Bgr24, PixelColorFormat.Bgr24),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Bgr32, PixelColorFormat.Bgr32),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Bgra32, PixelColorFormat.Bgra32),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Pbgra32, PixelColorFormat.Pbgra32),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Rgb48, PixelColorFormat.Rgb48),
            new KeyValuePair<PixelFormat, PixelColorFormat>(PixelFormats.Rgba64, PixelColorFormat.Rgba64),
        };

        /// <summary>The matching color format; <see cref="PixelColorFormat.Undefined"/> for formats without one.</summary>
        public static PixelColorFormat ToPixelColorFormat(this PixelFormat pixelFormat)
        {
            // Linear scan of sixteen pairs; it returns at the first match, and each key appears
            // only once.
            foreach (var pair in Map)
            {
                if (pair.Key == pixelFormat)
                    return pair.Value;
            }

            // Formats outside the table, such as Bgr555 or Cmyk32, end here instead of throwing.
            return PixelColorFormat.Undefined;
        }

        /// <summary>The matching WPF pixel format; <see cref="PixelFormats.Default"/> for formats without one.</summary>
        public static PixelFormat ToPixelFormat(this PixelColorFormat pixelColorFormat)
        {
            // Where filters by value and the loop returns on the first match, so the lazy sequence
            // stops there.
            foreach (var pair in Map.Where(pair => pair.Value == pixelColorFormat))
                return pair.Key;

            // Undefined maps to Default here, and Default maps back to Undefined above, so the
            // round trip also holds for unmapped values.
            return PixelFormats.Default;
        }
    }
}
