using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.Contracts.Export
{
    /// <summary>
    /// Renders the exportable views it offers.
    /// </summary>
    public interface IImageViewExportProvider
    {
        IEnumerable<ExportableImageViewInfo> ExportableImageViewInfo { get; }

        /// <summary>
        /// Renders the view viewInfo names at about desiredSize, overlays scaled by
        /// overlayScalingFactor; resolution is the rendered content units per pixel, when known.
        /// </summary>
        BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize, VisualScaling overlayScalingFactor, out double? resolution);
    }
}
