using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Tools.Extensions.Media
{
    public static class BufferTools
    {
        /// <summary>Casts <paramref name="value"/> to <typeparamref name="T"/>; throws <see cref="OwsInvalidTypeException"/> with <paramref name="message"/> otherwise.</summary>
        public static T AssertType<T>(this object value, string message) where T : class
        {
            if (value is T result)
                return result;
            throw new OwsInvalidTypeException(message);
        }

        /// <summary>
        /// Reorders the pixel rows/columns of <paramref name="pixelData"/> in place so the image is
        /// top-left oriented: bottom-left images are flipped vertically, bottom-right images rotated by
        /// 180 degrees; top-left and unknown orientations stay as they are.
        /// </summary>
        public static void SetImageOrientationToTopLeft(this byte[] pixelData, RasterImageHeader header, ImageOrientation orientation)
        {
            // Null input is ignored rather than rejected.
            if (pixelData == null || header == null)
                return;
            if (orientation != ImageOrientation.BottomLeft && orientation != ImageOrientation.BottomRight)
                return;
            // Integer division gives 0 below 8 bits per pixel, so at least one byte is used. 24
            // bits per pixel gives 3.
            int bytesPerPixel = Math.Max(1, header.Format.BitsPerPixel / 8);
            int rowLength = header.PixelWidth * bytesPerPixel;
            // Without a stride in the header, rows are taken as tightly packed: width 100 at 3
            // bytes per pixel gives 300.
            int stride = header.Stride > 0 ? header.Stride : rowLength;
            // Only rows that lie fully inside the buffer are moved, so a short buffer is never
            // read past its end.
            int height = Math.Min(header.PixelHeight, pixelData.Length / Math.Max(1, stride));
            var row = new byte[stride];
            // Swaps row pairs from the outside in; the middle row of an odd height stays in place.
            for (int top = 0, bottom = height - 1; top < bottom; top++, bottom--)
            {
                Buffer.BlockCopy(pixelData, top * stride, row, 0, stride);
                Buffer.BlockCopy(pixelData, bottom * stride, pixelData, top * stride, stride);
                Buffer.BlockCopy(row, 0, pixelData, bottom * stride, stride);
            }
            // A vertical flip followed by mirroring every row gives the 180 degree rotation. Row
            // padding beyond the pixels stays where it is.
            if (orientation == ImageOrientation.BottomRight)
            {
                var pixel = new byte[bytesPerPixel];
                for (int y = 0; y < height; y++)
                {
                    int start = y * stride;
                    for (int left = 0, right = header.PixelWidth - 1; left < right; left++, right--)
                    {
                        Buffer.BlockCopy(pixelData, start + left * bytesPerPixel, pixel, 0, bytesPerPixel);
                        Buffer.BlockCopy(pixelData, start + right * bytesPerPixel, pixelData, start + left * bytesPerPixel, bytesPerPixel);
                        Buffer.BlockCopy(pixel, 0, pixelData, start + right * bytesPerPixel, bytesPerPixel);
                    }
                }
            }
        }
    }
}
