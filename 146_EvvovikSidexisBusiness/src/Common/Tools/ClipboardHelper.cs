using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    /// <summary>
    ///     Tools to support the operation with the Windows clipboard.
    ///     Handle with care! Setting images to clipboard does disturb the set of available formats!
    /// </summary>
    public abstract class ClipboardHelper
    {
        #region Public Functions

        /// <summary>Copies the passed bitmap to the clipboard.</summary>
        /// <param name="bitmap">The bitmap to set on the clipboard.</param>
        public static void CopyToClipboard(BitmapSource bitmap)
        {
            Clipboard.Clear();
            var data = new DataObject();
            // The stream must stay open until SetDataObject has copied the data, since the copy
            // flag makes the clipboard hold its own copy after the call.
            using (var dib = new MemoryStream(ConvertToDib(bitmap)))
            {
                data.SetData(DataFormats.Dib, dib, true);
                // The same image is also offered as a WPF bitmap, so targets that do not read DIB
                // can still paste it.
                data.SetData(DataFormats.Bitmap, bitmap, true);
                Clipboard.SetDataObject(data, true);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        ///     Converts a BitmapSource to a DIB.
        /// </summary>
        /// <param name="source">The source to convert.</param>
        /// <returns>The data of the DIB.</returns>
        /// <exception cref="ArgumentNullException">If source is <see langword="null" />.</exception>
        private static byte[] ConvertToDib(BitmapSource source)
        {
            // DIB rows run bottom-up, so the image is flipped vertically first. It is then forced
            // to 24-bit BGR to match the header's bit count.
            var convertedBmp = new FormatConvertedBitmap(new TransformedBitmap(source, new ScaleTransform(1.0d, -1.0d)),
                System.Windows.Media.PixelFormats.Bgr24, null, 0.0d);
            // Each row is padded to a 4-byte-aligned length. Width 10 needs 30 bytes and is
            // stored in 32, and width 12 needs exactly 36.
            var width = convertedBmp.PixelWidth;
            var height = convertedBmp.PixelHeight;
            var rowBytes = ((width * convertedBmp.Format.BitsPerPixel + 31) / 32) * 4;
            var pixelValues = new byte[height * rowBytes];
            convertedBmp.CopyPixels(pixelValues, rowBytes, 0);
            // The 40-byte block is a BITMAPINFOHEADER: size, width, height, planes = 1, bits = 24,
            // no compression, and image size. The fields not written stay zero.
            var result = new byte[40 + pixelValues.Length];
            WriteIntToByteArray(result, 0, 4, 40);
            // The real width is recorded; the row padding follows from it.
            WriteIntToByteArray(result, 4, 4, (uint)width);
            WriteIntToByteArray(result, 8, 4, (uint)height);
            WriteIntToByteArray(result, 12, 2, 1);
            WriteIntToByteArray(result, 14, 2, 24);
            WriteIntToByteArray(result, 16, 4, 0);
            WriteIntToByteArray(result, 20, 4, (uint)pixelValues.Length);
            Array.Copy(pixelValues, 0, result, 40, pixelValues.Length);
            return result;
        }

        /// <summary>
        ///     Writes an integer value into an byte array.
        ///     The bytes are swapped if necessary, so the value in the array has the same format
        ///     on all systems.
        /// </summary>
        /// <param name="data">The byte array.</param>
        /// <param name="startIndex">The start offset.</param>
        /// <param name="bytes">The number of bytes to write.</param>
        /// <param name="value">The value to write.</param>
        private static void WriteIntToByteArray(byte[] data, uint startIndex, int bytes, uint value)
        {
            if (data.Length < startIndex + bytes)
                throw new ArgumentOutOfRangeException(nameof(startIndex),
                    string.Format("Data array is too small to write a {0}-byte value at offset {1}.", bytes, startIndex));

            // Bytes are written least significant first (little-endian) as the DIB format
            // requires, whatever the platform order. 40 becomes 28 00 00 00.
            for (var i = 0; i < bytes; i++)
                data[startIndex + i] = (byte)((value >> 8 * i) & 0xFF);
        }

        #endregion
    }
}
