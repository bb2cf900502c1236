using System;
using System.IO; // Stream
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Extensions.Media;

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;

using VelnoLin.Tools.Extensions.Media.Contracts;

using VelnoLin.Tools.MediaFileIO;
using FreeImageAPI;

namespace Evvovik.MediaStorage.Load
{
    /// <summary>
    ///     Loads raster image files into a texture sequence model.
    /// </summary>
    public class BitmapLoader : IMediaBaseModelLoader
    {
        /// <summary>
        ///     Gets the type of loader that it supports.
        /// </summary>
        public string SupportedFileType => "XG.Texture";

        /// <summary>
        ///     Loads data into a model from a stream.
        /// </summary>
        /// <param name="inputStream">The stream containing the data to be loaded.</param>
        /// <param name="outputModel">The model to load data into.</param>
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports)
        {
            // Arguments are checked before the try block, so a null argument is not wrapped as a
            // decode exception.
            Assertion.NotNull(inputStream, () => inputStream);
            Assertion.NotNull(outputModel, () => outputModel);
            // Any model that is not a texture sequence fails here, also before the try block.
            var textureSequenceModel = BufferTools.AssertType<ITextureSequenceModel>(outputModel, "Model must be a TextureSequenceModel");
            try
            {
                // The input is buffered in memory before FreeImage reads it.
                using (var stream = inputStream.LoadIntoMemoryStream())
                {
                    using (var freeImageBitmap = new FreeImageBitmap(stream))
                    {
                        var ow = freeImageBitmap.LoadRasterImageDataAndHeader();
                        var header = ow.Header;
                        var texture = new Texture();
                        texture.Pixel = ow.PixelData;
                        texture.BitsPerPixel = header.Format.BitsPerPixel;
                        texture.ColorFormat = header.Format.ToPixelColorFormat();
                        texture.Width = header.PixelWidth;
                        texture.Height = header.PixelHeight;
                        // Every loaded texture is tagged as starting at the bottom-left, whatever
                        // the source file's row order.
                        texture.Orientation = TextureOrientation.LeftBottom;
                        textureSequenceModel.Import(texture);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new OwsDecodeException("Loading failed", ex);
            }
        }
    }
}
