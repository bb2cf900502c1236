/*
 * Encodes raw pixel data and its raster header into an in-memory BMP, PNG, JPEG or TIFF image
 * using FreeImage, and lists BMP, PNG and JPEG as the supported formats. Export builds a FreeImage
 * bitmap from the pixels and header, converts 16-bit images to a standard bitmap type, saves it
 * into a MemoryStream rewound to the start, and disposes the bitmap. The format key is mapped to a
 * FreeImage format by a case-insensitive extension lookup.
 */
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Evvovik.MediaImExport.FileExport
{
    /// <summary>
    /// BitmapFileExporter
    /// </summary>
    public class BitmapFileExporter : IRasterImageFileExporter
    {
        /// <summary>
        /// Get supported format
        /// </summary>
        public List<CodecFileFormat> GetSupportedFileFormats()
        {
            // Each entry pairs a fixed identifier with a display name and extension; TIFF is
            // accepted by GetFreeImageFormat but not listed here.
            var list = new List<CodecFileFormat>
            {
                new CodecFileFormat(new Guid("8E2411E0-1B5E-4971-AC2D-C4C1E2432F73"), "BMP", ".bmp"),
                new CodecFileFormat(new Guid("81C65DDB-7573-4588-9A1F-277291B98BAC"), "PNG", ".png"),
                new CodecFileFormat(new Guid("2668DCCA-D931-4C32-BDE9-03BFE237BBED"), "JPEG", ".jpg"),
            };

           

            return list;
        }

        /// <summary>
        /// Export
        /// </summary>
        public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, string formatKey, IMediaBaseModel mediaBaseModel, bool anonymize)
        {
            Assertion.NotNull(pixelData, () => pixelData);

            Stream stream = null;
            FreeImageBitmap bitmap = null;

            // ToArray hands FreeImageWriter a copy of the pixel buffer.
            bitmap = (FreeImageBitmap)FreeImageWriter.SetRasterImageDataAndHeader(pixelData.ToArray(), rasterImageHeader);

            try
            {
                var pixelFormat = rasterImageHeader.Format;

                MemoryStream memoryStream = null;

                // Passing true to ConvertType scales the 16-bit values linearly into the standard
                // bitmap range before encoding.
                if (pixelFormat.BitsPerPixel == 16)
                {
                    bitmap.ConvertType(FREE_IMAGE_TYPE.FIT_BITMAP, true);
                }

                memoryStream = new MemoryStream();
                bitmap.Save(memoryStream, GetFreeImageFormat(formatKey));
                // Rewinding lets the caller read from the first encoded byte; the caller owns the
                // returned stream.
                memoryStream.Position = 0;

                stream = memoryStream;
            }
            finally
            {
                // Freeing the bitmap does not affect the encoded bytes already copied into the
                // MemoryStream.
                bitmap?.Dispose();
            }

            return stream;
        }

        private static FREE_IMAGE_FORMAT GetFreeImageFormat(string fileFormat)
        {
            if (string.IsNullOrEmpty(fileFormat))
            {
                throw new OwsEncodeException("Input image format is not supported");
            }

            // Normalizes the key, so "JPG" becomes ".jpg" and keys match with or without a dot in
            // any case.
            fileFormat = fileFormat.ToLower();

            if (!fileFormat.StartsWith("."))
            {
                fileFormat = "." + fileFormat;
            }

            if (fileFormat == ".jpeg" || fileFormat == ".jpg")
            {
                return FREE_IMAGE_FORMAT.FIF_JPEG;
            }
            else if (fileFormat == ".bmp")
            {
                return FREE_IMAGE_FORMAT.FIF_BMP;
            }
            else if (fileFormat == ".png")
            {
                return FREE_IMAGE_FORMAT.FIF_PNG;
            }
            else if (fileFormat == ".tiff" || fileFormat == ".tif")
            {
                return FREE_IMAGE_FORMAT.FIF_TIFF;
            }

            // Any other extension, such as ".gif", gets the same exception as an empty key.
            throw new OwsEncodeException("Input image format is not supported");
        }
    }
}
