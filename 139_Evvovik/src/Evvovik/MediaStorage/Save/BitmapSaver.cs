/*
 * Encodes a 24-bit texture sequence model into an in-memory JPEG stream using FreeImage. The
 * constructor refuses to create the saver when FreeImage is not available. Save checks the model's
 * type and depth, builds a raster header from the texture, wraps the pixels in a FreeImage bitmap
 * and encodes them.
 */
using System.IO;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;

namespace Evvovik.MediaStorage.Save
{
    public class BitmapSaver : IMediaBaseModelSaver
    {
        public BitmapSaver()
        {
            if (!FreeImage.IsAvailable())
                throw new OwsMissingFileException("FreeImage is not available");
        }

        public string SupportedFileType => "XG.Texture";

        public Stream Save(IMediaBaseModel model)
        {
            Assertion.NotNull(model, () => model);

            ITextureSequenceModel seqModel = BufferTools.AssertType<ITextureSequenceModel>(model, "Model must be a texture sequence");

            if (seqModel.BitsPerPixel != 24)
                throw new OwsNotSupportedException("Only 24 BitsPerPixel are supported");

            // The last argument is the row stride in bytes: a texture 640 pixels wide at 24 bits
            // gives 640 * (24 / 8) = 1920.
            var header = new RasterImageHeader(seqModel.Texture.Width,
                                               seqModel.Texture.Height,
                                               seqModel.Texture.ColorFormat.ToPixelFormat(),
                                               null,
                                               null,
                                               seqModel.Texture.Width * (seqModel.Texture.BitsPerPixel / 8));

            using var freeImage = FreeImageWriter.SetRasterImageDataAndHeader(seqModel.Texture.Pixel, header);

            var result = new MemoryStream();
            freeImage.Save(result, FREE_IMAGE_FORMAT.FIF_JPEG);

            // Rewinds the stream so the caller reads the encoded bytes from the start rather than
            // from the end of the write.
            result.Position = 0;
            return result;
        }
    }
}
