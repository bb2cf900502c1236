using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// Shows raster images in WPF.
    /// </summary>
    public static class OwsRasterImageBitmapExtensions
    {
        /// <summary>
        /// The image's pixels as a bitmap (an <see cref="OwsBitmapSource"/> carrying the physical
        /// pixel size).
        /// </summary>
        public static BitmapSource ToBitmapSource(this IOwsRasterImage image)
        {
            return image.ToOwsBitmapSource();
        }
    }
}
