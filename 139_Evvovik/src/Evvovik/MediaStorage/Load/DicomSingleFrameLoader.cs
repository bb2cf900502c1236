/*
 * Reads a single-frame DICOM stream into a raster image model. Load checks its arguments, requires
 * the model to be an IRasterImageModel and the stream to pass the DICOM check, then asks the
 * acquisition gateway for a source tied to that model. Pixels come from that source's unfiltered
 * image when raw data is preferred and available, otherwise from the DICOM reader. Either way they
 * pass through an in-place orientation step before the model gets pixels, header and source
 * together. That step acts only on Evvovik TIFF raw info whose codec version is 0.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using System.Globalization;
using System.Linq.Expressions;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaStorage.Load
{
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public class DicomSingleFrameLoader : IMediaBaseModelLoader
        {
                private readonly IAcquisitionInfoGateway _acquisitionInfoGateway;

                public DicomSingleFrameLoader(IAcquisitionInfoGateway acquisitionInfoGateway)
                {
                        _acquisitionInfoGateway = acquisitionInfoGateway;
                }

                /// <inheritdoc />
                public string SupportedFileType => "DICOM.SingleFrame";

                /// <inheritdoc />
                public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports)
                {
                        Assertion.NotNull(inputStream, () => inputStream);
                        Assertion.NotNull(outputModel, () => outputModel);

                        var model = outputModel.AssertType<IRasterImageModel>("Model must be a RasterImage");

                        // Declared with using, so the reader is disposed when Load returns or
                        // throws.
                        using var reader = new DicomReader(inputStream);

                        if (!reader.IsDicomFile())
                                throw new OwsDecodeException("Media file is not DICOM");

                        // The gateway may return null; the later steps use null-conditional
                        // access, so a missing source skips both raw substitution and the
                        // orientation step.
                        var acquisitionInfoSource = _acquisitionInfoGateway.TryGetAcquisitionInfoSource(model);

                        // If preferRawForImports is false, or the source or its UnfilteredImage is
                        // null, the image is decoded from the DICOM stream itself.
                        var rasterImageData = (preferRawForImports ? acquisitionInfoSource?.UnfilteredImage : null)
                                ?? reader.GetRasterImageDataAndHeader(false, false);

                        FixPre412TiffOrientation(rasterImageData.PixelData, rasterImageData.Header, acquisitionInfoSource);

                        model.Load(rasterImageData.PixelData, rasterImageData.Header, acquisitionInfoSource);
                }

                private static void FixPre412TiffOrientation(byte[] pixelData, RasterImageHeader rasterImageHeader, IAcquisitionInfoSource acquisitionInfoSource)
                {
                        // Returns early unless the acquisition source carries Evvovik TIFF raw
                        // info, so plain DICOM files keep their pixels untouched.
                        var tiffRawInfo = acquisitionInfoSource?.RawAcquisitionInfo as EvvovikTiffRawInfo;

                        if (tiffRawInfo == null)
                                return;

                        // Only codec version 0 is rewritten; any other version returns with the
                        // pixels unchanged.
                        if (tiffRawInfo.TiffCodecVersion != 0)
                                return;

                        var orientationTag = tiffRawInfo.TiffTags.Find(t => t.TagKey == "Orientation");

                        // A tag value that is not an unsigned 16-bit integer, such as "abc" or
                        // "-1", is treated as orientation code 0.
                        if (!ushort.TryParse(orientationTag.TagValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var orientationCode))
                                orientationCode = 0;

                        var imageOrientation = FreeImageReader.OrientationCodeToEnum(orientationCode);

                        // Rewrites the pixel buffer in place so that it ends up top-left oriented.
                        BufferTools.SetImageOrientationToTopLeft(pixelData, rasterImageHeader, imageOrientation);
                }
        }
}
