using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.DirectoryMonitoring.Tools
{
    /// <summary>
    /// Loads a monitor's icon from its resource string (a pack URI or a file path).
    /// </summary>
    public static class IconLoader
    {
        /// <summary>
        /// Returns null when the string names no loadable image.
        /// </summary>
        public static ImageSource GetImageSourceFromResourceString(string resourceString)
        {
            if (string.IsNullOrEmpty(resourceString))
            {
                return null;
            }

            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(resourceString, UriKind.RelativeOrAbsolute);
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
