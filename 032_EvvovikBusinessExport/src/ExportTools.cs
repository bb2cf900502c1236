/*
 * Helpers shared by both export workers. They render an export item's view at a size capped at
 * 2048 pixels per side, with a scaling factor derived from that size. The result is turned into a
 * raster image and encoded by the given exporter into a stream that the caller disposes.
 */
using System;
using System.IO;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Business.Export
{
    internal static class ExportTools
    {
        /// <summary>
        /// Only a raster image with both sides at most 2048 keeps its own pixel size: 1024x768
        /// stays 1024x768. Anything larger on either side, such as 3000x1000, and any non-raster
        /// media get a fixed 2048x2048 without keeping the aspect ratio.
        /// </summary>
        internal static Size LimitSize(IMediaBaseModel mediaBaseModel)
        {
            if (mediaBaseModel is IRasterImageModel rasterImageModel)
            {
                var header = rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;
                if (header.PixelWidth <= 2048 && header.PixelHeight <= 2048)
                {
                    return new Size(header.PixelWidth, header.PixelHeight);
                }
            }


            return new Size(2048, 2048);
        }

        internal static Stream GetEncodedStream(bool anonymize, CodecFileFormat exportFormat, IRasterImageExportItem exportItem, IRasterImageFileExporter rasterImageEncoder)
        {
            var renderSize = LimitSize(exportItem.ExportableImageViewInfo.MediaBase);

            // The factor is the longer side divided by 1000, but never below 1: 2048x2048 gives
            // 2.048, while 800x600 gives max(0.8, 1) = 1.
            var scaling = VisualScaling.Create(renderSize1 => Math.Max(Math.Max(renderSize1.Width, renderSize1.Height) / 1000.0, 1));

            // The density returned by RenderBitmap is used for both the horizontal and the
            // vertical axis of the bitmap.
            var image = new OwsBitmapSource(exportItem.ExportableImageViewInfo.RenderBitmap(renderSize, scaling, out var defaultPixelsPerSm), defaultPixelsPerSm, defaultPixelsPerSm).ToOwsRasterImage();

            return rasterImageEncoder.Export(image.PixelData, image.Header, exportFormat.SupportedFormatExtension, exportItem.ExportableImageViewInfo.MediaBase, anonymize);
        }
    }
}
