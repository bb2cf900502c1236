using System;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.Rendering
{
    /// <summary>
    /// The displayable result of rendering a raster image: 8 bit gray or 24 bit color pixels with
    /// the source's physical pixel size.
    /// </summary>
    public sealed class ImageVisualInformation
    {
        public ImageVisualInformation(IOwsRasterImage image)
        {
            Image = image ?? throw new ArgumentNullException(nameof(image));
        }

        public IOwsRasterImage Image { get; }

        /// <summary>
        /// A bitmap of the rendered pixels; it is an <see cref="OwsBitmapSource"/> carrying the
        /// physical pixel size.
        /// </summary>
        public BitmapSource ToBitmapSource()
        {
            return Image.ToOwsBitmapSource();
        }
    }
}
