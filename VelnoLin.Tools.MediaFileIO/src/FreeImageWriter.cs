using System;
using System.Drawing;
using System.Windows.Media;
using FreeImageAPI;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.MediaFileIO
{
    /// <summary>Builds encodable bitmaps from raster image data.</summary>
    public static class FreeImageWriter
    {
        /// <summary>A bitmap holding <paramref name="pixelData"/> laid out as <paramref name="header"/> says.</summary>
        public static FreeImageBitmap SetRasterImageDataAndHeader(byte[] pixelData, RasterImageHeader header)
        {
            if (pixelData == null)
                throw new ArgumentNullException(nameof(pixelData));
            if (header == null)
                throw new ArgumentNullException(nameof(header));
            // Without a stride, each row is taken as whole bytes per pixel with no padding. A
            // Gray16 image 100 pixels wide gives 200 bytes per row, and Bgr24 gives 300.
            int stride = header.Stride > 0 ? header.Stride : header.PixelWidth * ((header.Format.BitsPerPixel + 7) / 8);
            return new FreeImageBitmap(header.PixelWidth, header.PixelHeight, stride, ToDrawingFormat(header.Format), pixelData);
        }

        /// <summary>Rotates/flips the bitmap so that its first row is the top and its first column the left.</summary>
        public static void SetImageOrientationToTopLeft(FreeImageBitmap bitmap, ImageOrientation orientation)
        {
            // TopLeft and any other orientation are left unchanged. BottomLeft needs only a
            // vertical flip, while BottomRight needs both axes reversed, which a 180° rotation
            // does.
            switch (orientation)
            {
                case ImageOrientation.BottomLeft:
                    bitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
                    break;
                case ImageOrientation.BottomRight:
                    bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
            }
        }

        internal static System.Drawing.Imaging.PixelFormat ToDrawingFormat(PixelFormat format)
        {
            // Gray8 maps to an indexed format, and no palette is set here. Bgr24 and Rgb24 both
            // map to Format24bppRgb, so their channel order is not converted.
            if (format == PixelFormats.Gray8 || format == PixelFormats.Indexed8)
                return System.Drawing.Imaging.PixelFormat.Format8bppIndexed;
            if (format == PixelFormats.Gray16)
                return System.Drawing.Imaging.PixelFormat.Format16bppGrayScale;
            if (format == PixelFormats.Bgr24 || format == PixelFormats.Rgb24)
                return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
            if (format == PixelFormats.Bgr32)
                return System.Drawing.Imaging.PixelFormat.Format32bppRgb;
            if (format == PixelFormats.Bgra32)
                return System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            if (format == PixelFormats.Pbgra32)
                return System.Drawing.Imaging.PixelFormat.Format32bppPArgb;
            // Any other format, including Gray32Float and Indexed formats below 8 bits, throws.
            throw new NotSupportedException("Unsupported pixel format " + format);
        }
    }
}
