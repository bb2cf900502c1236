/*
 * Renders one exportable image view into a bitmap, converts it to a raster image, and encodes it
 * with the supplied exporter into the requested format. The encoded result is appended to the
 * caller's open file stream; the caller keeps ownership of that stream.
 */
using System;
using System.IO;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace Evvovik.ExportModule.RasterImageExport
{
    public abstract class RasterImageStreamEncoder
    {
        internal static void WriteExportItemToStream(FileStream destinationStream, bool anonymize, CodecFileFormat exportFormat,
            IRasterImageFileExporter rasterImageEncoder,ExportableImageViewInfoExt exportItemExportableImageViewInfo)
        {
            // Render size comes from the source pixel size, capped by LimitSize.
            var renderSize     = LimitSize(exportItemExportableImageViewInfo.MediaBase);
            // Scale factor is the larger side divided by 1000, never below 1: 2048x1536 gives
            // 2.048, while 800x600 gives 0.8, raised to 1.
            var scaling        = VisualScaling.Create(size => Math.Max(Math.Max(size.Width, size.Height) / 1000, 1));
            var renderedBitmap = exportItemExportableImageViewInfo.RenderBitmap(renderSize, scaling, out var dpi);
            var owsRasterImage = new OwsBitmapSource(renderedBitmap, dpi, dpi).ToOwsRasterImage();
            var stream = rasterImageEncoder.Export(owsRasterImage.PixelData,
                owsRasterImage.Header, exportFormat.SupportedFormatExtension, exportItemExportableImageViewInfo.MediaBase, anonymize);
            // Copies from the exporter stream's current position; only that stream is closed here,
            // not the destination.
            stream.CopyTo(destinationStream);
            stream.Close();
        }

        /// <summary>
        /// Returns the native pixel size when both sides fit within 2048. If either side is larger,
        /// it returns a 2048x2048 square, for example 3000x1000 becomes 2048x2048. Non-raster media
        /// also get 2048x2048.
        /// </summary>
        private static Size LimitSize(IMediaBaseModel mediaBaseModel)
        {
            const int maxSize = 2048;
            if (mediaBaseModel is IRasterImageModel rasterImageModel)
            {
                var imageHeader = (RasterImageHeader)rasterImageModel.GetDefaultSourceInstance().RasterImage.Header;

                if (imageHeader.PixelWidth > maxSize)
                {
                    return new Size(maxSize, maxSize);
                }

                if (imageHeader.PixelHeight > maxSize)
                {
                    return new Size(maxSize, maxSize);
                }

                return new Size(imageHeader.PixelWidth, imageHeader.PixelHeight);
            }

            return new Size(maxSize, maxSize);
        }
    }
}
