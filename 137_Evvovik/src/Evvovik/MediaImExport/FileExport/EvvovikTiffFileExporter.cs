using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using Evvovik.MediaStorage.RawInfo;

namespace Evvovik.MediaImExport.FileExport
{
    /// <summary>
    /// Writes an image as an Evvovik TIFF: one uncompressed strip (grey as 8 or 16 bit, colour as RGB), the given TIFF
    /// tags, and the supplemental data and macros in the private tags that <see cref="EvvovikTiffReader"/> reads.
    /// </summary>
    public class EvvovikTiffFileExporter
    {
        private const ushort ImageWidth = 256, ImageLength = 257, BitsPerSample = 258, Compression = 259, Photometric = 262,
            StripOffsets = 273, SamplesPerPixel = 277, RowsPerStrip = 278, StripByteCounts = 279;

        public Stream Export(byte[] pixelData, RasterImageHeader rasterImageHeader, EvvovikTiffRawInfo rawInfo)
        {
            var bitsPerPixel = rasterImageHeader.Format.BitsPerPixel;
            var isColor = rasterImageHeader.Format == PixelFormats.Bgr24 || rasterImageHeader.Format == PixelFormats.Rgb24;
            if (!isColor && bitsPerPixel != 8 && bitsPerPixel != 16)
                throw new NotSupportedException($"The pixel format {rasterImageHeader.Format} is not written as TIFF.");

            var width = rasterImageHeader.PixelWidth;
            var height = rasterImageHeader.PixelHeight;
            var rowBytes = RasterImageHeader.ComputeStride(width, bitsPerPixel);
            var image = new byte[rowBytes * height];
            for (var row = 0; row < height; row++)
            {
                Buffer.BlockCopy(pixelData, row * rasterImageHeader.Stride, image, row * rowBytes, rowBytes);
            }

            // TIFF keeps colour samples in RGB order.
            if (rasterImageHeader.Format == PixelFormats.Bgr24)
            {
                for (var i = 0; i + 2 < image.Length; i += 3)
                {
                    (image[i], image[i + 2]) = (image[i + 2], image[i]);
                }
            }

            var entries = new SortedDictionary<ushort, (FreeImageTiffTag.FI_TagType Type, int Count, byte[] Value)>();
            foreach (var tag in rawInfo?.TiffTags ?? new List<FreeImageTiffTag>())
            {
                if (tag.TagId >= 256 && tag.TagId <= 279 || tag.TagValue == null)
                    continue;

                entries[tag.TagId] = EncodeTag(tag);
            }

            var supplemental = rawInfo?.EvvovikSupplemental?.ToBytes();
            if (supplemental != null)
                entries[TiffTagNames.SupplementalTagId] = (FreeImageTiffTag.FI_TagType.UNDEFINED, supplemental.Length, supplemental);
            if (rawInfo?.EvvovikMacroData?.Length > 0)
                entries[TiffTagNames.MacroTagId] = (FreeImageTiffTag.FI_TagType.UNDEFINED, rawInfo.EvvovikMacroData.Length, rawInfo.EvvovikMacroData);

            var samples = isColor ? 3 : 1;
            var bitsPerSample = isColor ? 8 : bitsPerPixel;
            entries[ImageWidth] = Long(width);
            entries[ImageLength] = Long(height);
            entries[BitsPerSample] = (FreeImageTiffTag.FI_TagType.SHORT, samples, Enumerable.Repeat(BitConverter.GetBytes((ushort)bitsPerSample), samples).SelectMany(b => b).ToArray());
            entries[Compression] = Short(1);
            entries[Photometric] = Short(isColor ? 2 : 1);
            entries[SamplesPerPixel] = Short(samples);
            entries[RowsPerStrip] = Long(height);
            entries[StripByteCounts] = Long(image.Length);
            entries[StripOffsets] = Long(0);

            // Header, image, then the values longer than four bytes, then the directory.
            var valuesOffset = 8 + image.Length;
            var values = new MemoryStream();
            var directory = new MemoryStream();
            var writer = new BinaryWriter(directory);
            writer.Write((ushort)entries.Count);
            foreach (var entry in entries)
            {
                var value = entry.Key == StripOffsets ? BitConverter.GetBytes(8) : entry.Value.Value;
                writer.Write(entry.Key);
                writer.Write((ushort)entry.Value.Type);
                writer.Write(entry.Value.Count);
                if (value.Length <= 4)
                {
                    writer.Write(value);
                    writer.Write(new byte[4 - value.Length]);
                }
                else
                {
                    writer.Write((int)(valuesOffset + values.Length));
                    values.Write(value, 0, value.Length);
                    if (values.Length % 2 == 1)
                        values.WriteByte(0);
                }
            }

            writer.Write(0);

            var result = new MemoryStream();
            var header = new BinaryWriter(result);
            header.Write(new[] { (byte)'I', (byte)'I' });
            header.Write((ushort)42);
            header.Write(valuesOffset + (int)values.Length);
            header.Write(image);
            values.WriteTo(result);
            directory.WriteTo(result);
            result.Position = 0;
            return result;
        }

        private static (FreeImageTiffTag.FI_TagType, int, byte[]) Short(int value) => (FreeImageTiffTag.FI_TagType.SHORT, 1, BitConverter.GetBytes((ushort)value));

        private static (FreeImageTiffTag.FI_TagType, int, byte[]) Long(int value) => (FreeImageTiffTag.FI_TagType.LONG, 1, BitConverter.GetBytes(value));

        private static (FreeImageTiffTag.FI_TagType, int, byte[]) EncodeTag(FreeImageTiffTag tag)
        {
            switch (tag.Type)
            {
                case FreeImageTiffTag.FI_TagType.SHORT:
                    return Short(int.Parse(tag.TagValue, CultureInfo.InvariantCulture));
                case FreeImageTiffTag.FI_TagType.LONG:
                    return Long(int.Parse(tag.TagValue, CultureInfo.InvariantCulture));
                default:
                    var text = EncodingHelper.GetCurrentEncoding().GetBytes(tag.TagValue + "\0");
                    return (FreeImageTiffTag.FI_TagType.ASCII, text.Length, text);
            }
        }
    }
}
