/*
 * Imports BMP, PNG, JPEG, JPEG 2000 and TIFF files as single raster media, checking the content
 * with FreeImage and putting off the full pixel load. TryGatherMedia probes the format, skips
 * Evvovik TIFFs, sets the orientation, computes size, hash and preview, and picks a descriptor
 * name by grayscale versus colour. The returned MediaInfo holds a delegate that later reopens the
 * same stream provider and builds the model through ImportFactory, so the provider must still
 * yield the stream when the import runs.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using VelnoLin.Tools.MediaFileIO;
using PixelFormat = System.Windows.Media.PixelFormat;

namespace Evvovik.MediaImExport.FileImport
{
    public class BitmapFileImporter : IMediaFileImporter
    {
        public bool CanFilesBeDirectoryMonitored => true;

        public List<string> GetSupportedFileExtensions()
        {

            return new List<string>
            {
                ".bmp", ".png", ".jpe", ".jfif", ".jpc", ".jpg", ".jpeg", ".jp2", ".j2k", ".j2c", ".tif", ".tiff"
            };
        }

        public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
        {
            var mediaInfo = TryGetMediaInfo(streamProvider);
            if (mediaInfo == null)
            {
                return null;
            }

            return new SingleMediaInfoSource(mediaInfo);
        }

        private static MediaInfo TryGetMediaInfo(IStreamProvider streamProvider)
        {
            using var stream = streamProvider.ProvideStream();
            using var ms = StreamTools.LoadIntoMemoryStream(stream);
            // The format is detected from content, not the extension; the in-memory copy also
            // supplies the raw buffer that the TIFF tag reader needs.
            var type = FreeImage.GetFileTypeFromStream(ms);
         

            // Any detected type outside these six yields null, so a file with a listed extension
            // but other content is not gathered.
            if (type != FREE_IMAGE_FORMAT.FIF_BMP && type != FREE_IMAGE_FORMAT.FIF_PNG && type != FREE_IMAGE_FORMAT.FIF_TIFF && type != FREE_IMAGE_FORMAT.FIF_JPEG && type != FREE_IMAGE_FORMAT.FIF_JP2 && type != FREE_IMAGE_FORMAT.FIF_J2K)
            {
                return null;
            }

            MediaInfo result;
            using (var fib = new FreeImageBitmap(ms))
            {
                // For an Evvovik TIFF the result stays null, so TryGatherMedia also returns null
                // and leaves the file to other handling.
                if (FreeImageReader.IsEvvovikTiff(FreeImageReader.GetTiffTags(fib, ms.GetBuffer(), EncodingHelper.GetCurrentEncoding())))
                {
                    // Don't use image factory for EVVOVIK images here.
                    result = null;
                }
                else
                {
                    // Orientation is set before hashing and preview, so both match the top-left
                    // image that ImportFactory later builds with the same step.
                    FreeImageWriter.SetImageOrientationToTopLeft(fib, FreeImageReader.GetOrientation(fib));

                    ms.Position = 0;

                    var sizeHashAndPreview = CommonImportExportTools.GetSizeHashAndPreview(fib);

                    string descriptorLogicalName;
                    // Grayscale pixel formats map to XRay2D and all others to a colour photo; the
                    // chosen name is captured in the import delegate so the model matches this
                    // info.
                    if (FreeImageReader.IsGrayScale(FreeImageReader.GetMappedPixelFormat(fib)))
                    {
                        descriptorLogicalName = "XRay2D";
                    }
                    else
                    {
                        descriptorLogicalName = "Image2D.ColorPhoto";
                    }

                    // The delegate ignores its progress factory and parent arguments and passes
                    // only the provider, the factory and the descriptor name on to ImportFactory.
                    result = new MediaInfo(
                        new MediaInfo.CreateImportedMediaModel(
                            (manager, progressSequenceFactory, parent) => ImportFactory(streamProvider, manager, descriptorLogicalName)),
                        streamProvider.Filepath,
                        descriptorLogicalName,
                        null,
                        sizeHashAndPreview.Item1,
                        sizeHashAndPreview.Item2,
                        new PreviewImageImportInfo(
                            ".png",
                            sizeHashAndPreview.Item3),
                        null,
                        false);
                }
            }

            return result;
        }

        private static MediaLoadResult ImportFactory(
            IStreamProvider streamprovider,
            IMediaFactory mediaFactory,
            string descriptorLogicalName)
        {
            using var stream = streamprovider.ProvideStream();
            // Unlike TryGetMediaInfo, the stream is decoded directly without an in-memory copy.
            using var bm = new FreeImageBitmap(stream);

            FreeImageWriter.SetImageOrientationToTopLeft(bm, FreeImageReader.GetOrientation(bm));
            var o = FreeImageReader.LoadRasterImageDataAndHeader(bm);
            var m = mediaFactory.CreateMediaModel<IRasterImageModel>(descriptorLogicalName);
            ((IMediaBaseModel)m).IsInitial = true;

            // import
            m.Import(o.PixelData, o.Header, null, true);

            return new MediaLoadResult(
                m,
                null,
                null);
        }
    }
}
