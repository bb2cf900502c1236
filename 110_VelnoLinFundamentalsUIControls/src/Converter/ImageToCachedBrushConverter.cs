using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VelnoLin.Fundamentals.UI.Controls.Converter
{
    /// <summary>
    /// Turns an image URI (or its string form) into an ImageBrush and keeps one brush per URI, so
    /// every control showing the same icon shares one frozen brush. Controls may put a brush from
    /// their resources into <see cref="BrushCache"/> first; that brush is then returned for the URI.
    /// </summary>
    public class ImageToCachedBrushConverter : IValueConverter
    {
        /// <summary>
        /// Brushes by image URI, shared by all converter instances. Meant for the UI thread.
        /// </summary>
        public static readonly Dictionary<Uri, Brush> BrushCache = new Dictionary<Uri, Brush>();

        /// <summary>
        /// Returns the cached brush for the URI, or loads the image, freezes a new brush and caches
        /// it. Anything that is not a URI, or an image that cannot be loaded, gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Uri uri = value as Uri;
            if (uri == null && value is string text && !Uri.TryCreate(text, UriKind.RelativeOrAbsolute, out uri))
            {
                return null;
            }

            if (uri == null)
            {
                return null;
            }

            if (BrushCache.TryGetValue(uri, out Brush cachedBrush))
            {
                return cachedBrush;
            }

            try
            {
                var image = new BitmapImage(uri);
                var brush = new ImageBrush(image);
                if (brush.CanFreeze)
                {
                    brush.Freeze();
                }

                BrushCache[uri] = brush;
                return brush;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Conversion back not supported");
        }
    }
}
