/*
 * Losslessly encodes one raw grayscale slice per call with WPF's WmpBitmapEncoder, then writes it
 * into the caller's MemoryStream as an 8-byte length prefix followed by the encoded bytes. Slice
 * size and pixel depth come from the VolumeHeader given at construction. Whatever the sink held
 * before is replaced.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace CompressionStream.Strategies
{
    public class WmpBitmapEncoderStrategy : ISliceCompressionStrategy
    {
        private readonly VolumeHeader _volumeHeader;

        public WmpBitmapEncoderStrategy(VolumeHeader volumeHeader)
        {
            _volumeHeader = volumeHeader;
        }

        public void CompressNextFrame(byte[] uncompressedSource, MemoryStream compressionSink)
        {
            // Any depth other than 8 bits is treated as 16-bit gray. Stride is width times whole
            // bytes per voxel: for 12 bits, (12+7)/8 = 2, so a 512-wide slice has a 1024-byte
            // stride, and uncompressedSource must hold at least stride × VoxelCountY bytes.
            var bitmapToCompress = BitmapSource.Create(
                _volumeHeader.VoxelCountX,
                _volumeHeader.VoxelCountY,
                96,
                96,
                _volumeHeader.DataBitsPerVoxel == 8 ? PixelFormats.Gray8 : PixelFormats.Gray16,
                null,
                uncompressedSource,
                _volumeHeader.VoxelCountX * ((_volumeHeader.DataBitsPerVoxel + 7) / 8));

            var encoder = new WmpBitmapEncoder()
            {
                Lossless = true
            };

            encoder.Frames.Add(BitmapFrame.Create(bitmapToCompress));

            // The slice is encoded into an expandable stream first, then the sink's buffer is grown
            // if needed to hold the prefix and the encoded slice.
            var bufferMemoryStream = new MemoryStream();

            encoder.Save(bufferMemoryStream);

            // Save wrote sequentially into a fresh stream, so Position equals the encoded length
            // here; 8 extra bytes are reserved for the length prefix.
            if (compressionSink.Capacity < bufferMemoryStream.Position + 8)
                compressionSink.Capacity = (int)(bufferMemoryStream.Position + 8);
            // Writing through GetBuffer bypasses the sink's position, so the prefix and data start
            // at offset 0 whatever the sink held; the sink must expose its buffer.
            var buffer = compressionSink.GetBuffer();
            Array.Copy(bufferMemoryStream.GetBuffer(), 0, buffer, 8, bufferMemoryStream.Position);

            // Position is a long, so the prefix is the 8-byte length in the machine's byte order,
            // copied to offsets 0 to 7.
            var encodedMemory = BitConverter.GetBytes(bufferMemoryStream.Position);
            Array.Copy(encodedMemory, buffer, encodedMemory.Length);

            // The stream's content becomes exactly prefix plus data, e.g. 5000 encoded bytes give
            // length 5008.
            compressionSink.SetLength(bufferMemoryStream.Position + 8);
        }
    }
}
