using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Fundamentals.UI.Controls.Converter;

namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    /// <summary>
    /// Finds the brush an icon control (IconRadioButton, IconButton, IconToggleButton) paints for its IconSource:
    /// an ImageBrush from the resources keyed by prefix and file name wins, else the image itself.
    /// </summary>
    internal static class IconBrushHelper
    {
        // Keys are compared with StartsWith against the URI's LocalPath; the empty key matches
        // every path and looks up the bare file name.
        private static readonly Dictionary<string, string> PrefixDictionary = new Dictionary<string, string>
        {
            { "/Evvovik", "Sidexis_" },
            { "/VelnoLin", "Ows_" },
            { string.Empty, string.Empty },
        };

        /// <summary>
        /// Returns false when the source gives no URI (neither BitmapImage with UriSource nor
        /// BitmapFrame); the caller then keeps its current brush.
        /// </summary>
        internal static bool TryGetIconBrush(FrameworkElement element, ImageSource iconSource, out Brush brush)
        {
            brush = null;

            Uri uri;
            if (iconSource is BitmapImage bitmapImage)
                uri = bitmapImage.UriSource;
            else if (iconSource is BitmapFrame bitmapFrame)
                Uri.TryCreate(bitmapFrame.ToString(), UriKind.Absolute, out uri);
            else
                uri = null;

            if (uri is null)
                return false;

            var path = uri.IsAbsoluteUri ? uri.LocalPath : uri.OriginalString;
            foreach (var prefixPair in PrefixDictionary)
            {
                if (path.StartsWith(prefixPair.Key))
                {
                    var brushKey = $"{prefixPair.Value}{Path.GetFileNameWithoutExtension(path)}";

                    if (element.TryFindResource(brushKey) is ImageBrush staticImageBrush)
                    {
                        if (!ImageToCachedBrushConverter.BrushCache.ContainsKey(uri))
                            ImageToCachedBrushConverter.BrushCache.Add(uri, staticImageBrush);

                        break;
                    }
                }
            }

            brush = new ImageToCachedBrushConverter().Convert(uri, null, null, null) as Brush;
            return true;
        }
    }
}
