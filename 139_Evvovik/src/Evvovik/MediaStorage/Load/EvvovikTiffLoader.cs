/*
 * Decodes a stream into a raster image model. The input is copied into a memory stream and decoded
 * with GetFixedBitmap. The pixel data is then reoriented to top-left, using an orientation taken
 * from the image's tags, and passed with its header and raw info to the model. Any failure during
 * decoding is rethrown as OwsDecodeException.
 */
using System;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using System.Collections.Generic;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace Evvovik.MediaStorage.Load
{
    public class EvvovikTiffLoader : IMediaBaseModelLoader
    {
        /// <inheritdoc />
        public string SupportedFileType => "XG.RasterImage";

        /// <inheritdoc />
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports)
        {
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);

            // Anything thrown by this check is outside the try below, so it is not wrapped.
            var rasterImage = outputModel.AssertType<IRasterImageModel>("Model must be a RasterImage");

            try
            {
                using var memoryStream = (MemoryStream)inputStream.LoadIntoMemoryStream();

                var tiff = memoryStream.GetFixedBitmap(true);

                var image = (IOwsRasterImage)tiff.Image!;
                var imageData = image.PixelData;
                var imageHeader = image.Header;
                // Reorients the pixel data before Load, so the model receives it already set to
                // top-left.
                BufferTools.SetImageOrientationToTopLeft(imageData, imageHeader, GetEvvovikTiffLoadOrientation(tiff.Tags));

                rasterImage.Load(imageData, imageHeader, tiff.RawInfo);
            }
            catch (Exception ex)
            {
                // Also wraps the cast failures from the memory stream and image casts, keeping the
                // original exception as the inner one.
                throw new OwsDecodeException("Loading failed", ex);
            }
        }

        public static ImageOrientation GetEvvovikTiffLoadOrientation(List<FreeImageTiffTag> tags)
        {
            // An explicit Orientation tag takes precedence over PhotometricInterpretation.
            var tiffOrientation = tags.Find(tiffTag => tiffTag.TagKey == "Orientation").ToShort();
            if (tiffOrientation.HasValue)
                return FreeImageReader.OrientationCodeToEnum(tiffOrientation.Value);

            var tiffPhotometricInterpretation = tags.Find(tiffTag => tiffTag.TagKey == "PhotometricInterpretation").ToShort();

            if (!tiffPhotometricInterpretation.HasValue)
                return ImageOrientation.None;

            // PhotometricInterpretation 0 or 1 gives BottomLeft and any other value, such as 2,
            // gives TopLeft. When neither tag is present, the method returns None.
            if (tiffPhotometricInterpretation == 0 || tiffPhotometricInterpretation == 1)
                return ImageOrientation.BottomLeft;

            return ImageOrientation.TopLeft;
        }
    }
}
