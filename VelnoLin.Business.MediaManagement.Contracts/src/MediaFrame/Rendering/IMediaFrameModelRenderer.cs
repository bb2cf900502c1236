using System;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering
{
    /// <summary>
    /// Renders a frame into bitmaps.
    /// </summary>
    public interface IMediaFrameModelRenderer : IDisposable
    {
        /// <summary>
        /// Renders the frame at about <paramref name="desiredSize"/> pixels, its overlays scaled by
        /// <paramref name="overlayScaling"/>; at <paramref name="targetDpi"/> when given. The
        /// rendered image's dots per inch of content come back in <paramref name="resolution"/>.
        /// </summary>
        BitmapSource Render(Size desiredSize, VisualScaling overlayScaling, double? targetDpi, out double resolution);
    }
}
