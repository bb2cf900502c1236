using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO.Tiff;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Reads pixel data, pixel formats, orientation and TIFF tags of decoded image files.</summary>
    public static class FreeImageReader
    {
        /// <summary>The pixels (top-down rows without padding) and header of a decoded image.</summary>
        public static OwsRasterImage LoadRasterImageDataAndHeader(this FreeImageBitmap bitmap)
        {
            if (bitmap == null)
                throw new ArgumentNullException(nameof(bitmap));
            var format = GetMappedPixelFormat(bitmap);
            double? sizeX = ToPixelSize(bitmap.HorizontalResolution);
            double? sizeY = ToPixelSize(bitmap.VerticalResolution);
            var header = new RasterImageHeader(bitmap.Width, bitmap.Height, format, sizeX, sizeY, bitmap.Stride);
            return new OwsRasterImage(header, bitmap.GetBits());
        }

        /// <summary>
        /// Like <see cref="LoadRasterImageDataAndHeader"/> for TIFFs whose pixels are an embedded
        /// (old-style) JPEG stream: the JPEG stream named by JPEGInterchangeFormat/-Length is decoded
        /// from <paramref name="fileStream"/>; without these tags the bitmap's pixels are used.
        /// </summary>
        public static OwsRasterImage LoadRasterImageDataAndHeaderWithJpgFix(FreeImageBitmap bitmap, List<FreeImageTiffTag> tiffTags, Stream fileStream)
        {
            var offsetTag = tiffTags?.Find(t => t.TagId == 513);
            var lengthTag = tiffTags?.Find(t => t.TagId == 514);
            if (offsetTag == null || lengthTag == null ||
                !long.TryParse(offsetTag.TagValue, out var offset) || !int.TryParse(lengthTag.TagValue, out var length) ||
                offset < 0 || offset + length > fileStream.Length)
                return LoadRasterImageDataAndHeader(bitmap);

            var jpeg = new byte[length];
            fileStream.Position = offset;
            int read = 0, n;
            while (read < length && (n = fileStream.Read(jpeg, read, length - read)) > 0)
                read += n;
            using (var jpegBitmap = new FreeImageBitmap(new MemoryStream(jpeg, 0, read)))
                return LoadRasterImageDataAndHeader(jpegBitmap);
        }

        /// <summary>The tags of the first image directory of the TIFF file in <paramref name="fileBuffer"/>; empty for other formats.</summary>
        public static List<FreeImageTiffTag> GetTiffTags(FreeImageBitmap bitmap, byte[] fileBuffer, Encoding encoding)
        {
            if (fileBuffer == null)
                return new List<FreeImageTiffTag>();
            return TiffDirectory.ReadTags(fileBuffer, fileBuffer.Length, encoding ?? EncodingHelper.GetCurrentEncoding());
        }

        /// <summary>The value of the first tag named <paramref name="tagKey"/>, null if there is none.</summary>
        public static string GetTiffTagAsString(List<FreeImageTiffTag> tiffTags, string tagKey)
        {
            return tiffTags?.FirstOrDefault(t => t.TagKey == tagKey)?.TagValue;
        }

        /// <summary>A TIFF written by the classic imaging software: it carries the private tag or the supplemental block.</summary>
        public static bool IsEvvovikTiff(List<FreeImageTiffTag> tiffTags)
        {
            return tiffTags != null && tiffTags.Any(t => t.TagId == TiffTagNames.PrivateTagId || t.TagId == TiffTagNames.SupplementalTagId);
        }

        public static PixelFormat GetMappedPixelFormat(FreeImageBitmap bitmap)
        {
            switch (bitmap.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format8bppIndexed: return PixelFormats.Gray8;
                case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale: return PixelFormats.Gray16;
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb: return PixelFormats.Bgr24;
                case System.Drawing.Imaging.PixelFormat.Format32bppRgb: return PixelFormats.Bgr32;
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb: return PixelFormats.Bgra32;
                case System.Drawing.Imaging.PixelFormat.Format32bppPArgb: return PixelFormats.Pbgra32;
                default: throw new NotSupportedException("Unsupported pixel format " + bitmap.PixelFormat);
            }
        }

        public static bool IsGrayScale(PixelFormat pixelFormat)
        {
            return pixelFormat == PixelFormats.Gray8 || pixelFormat == PixelFormats.Gray16 || pixelFormat == PixelFormats.Gray32Float ||
                   pixelFormat == PixelFormats.Gray2 || pixelFormat == PixelFormats.Gray4 || pixelFormat == PixelFormats.BlackWhite;
        }

        /// <summary>The orientation stored in the decoded file; top-left when it stores none.</summary>
        public static ImageOrientation GetOrientation(FreeImageBitmap bitmap)
        {
            return bitmap.Orientation.HasValue ? OrientationCodeToEnum(bitmap.Orientation.Value) : ImageOrientation.TopLeft;
        }

        /// <summary>
        /// Maps a TIFF/EXIF orientation code: 1 top-left, 3 bottom-right (rotated 180 degrees),
        /// 4 bottom-left (rows bottom-up); any other code (mirrored or transposed) has no match.
        /// </summary>
        public static ImageOrientation OrientationCodeToEnum(ushort orientationCode)
        {
            switch (orientationCode)
            {
                case 1: return ImageOrientation.TopLeft;
                case 3: return ImageOrientation.BottomRight;
                case 4: return ImageOrientation.BottomLeft;
                default: return ImageOrientation.None;
            }
        }

        private static double? ToPixelSize(float dotsPerInch)
        {
            // 96 dpi is the default of images without a physical resolution.
            if (dotsPerInch <= 0 || Math.Abs(dotsPerInch - 96f) < 0.01f)
                return null;
            return 25.4 / dotsPerInch;
        }
    }
}
