using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>
    /// Splits voxels into the chunks a volume model holds: each chunk holds whole slices and at most
    /// the given number of bytes (a single slice larger than that is a chunk of its own); the last
    /// chunk holds the slices left.
    /// </summary>
    public static class VolumeChunks
    {
        /// <summary>How many slices one chunk holds.</summary>
        public static int SlicesPerChunk(VolumeHeader header, long maxChunkSizeInBytes)
        {
            if (header.SliceSizeInBytes <= 0)
            {
                return Math.Max(1, header.VoxelCountZ);
            }

            return (int)Math.Max(1, Math.Min(header.VoxelCountZ, maxChunkSizeInBytes / header.SliceSizeInBytes));
        }

        /// <summary>The voxels of the buffer (laid out as the header says) copied into chunks.</summary>
        public static byte[][] Split(byte[] data, VolumeHeader header, long maxChunkSizeInBytes)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            using (var stream = new MemoryStream(data, 0, (int)Math.Min(data.LongLength, header.VolumeSizeInBytes), false))
            {
                return Read(stream, header, maxChunkSizeInBytes);
            }
        }

        /// <summary>The voxels read from the stream (laid out as the header says) into chunks; throws when the stream ends early.</summary>
        public static byte[][] Read(Stream data, VolumeHeader header, long maxChunkSizeInBytes)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            var slicesPerChunk = SlicesPerChunk(header, maxChunkSizeInBytes);
            var chunks = new List<byte[]>();
            for (var firstSlice = 0; firstSlice < header.VoxelCountZ; firstSlice += slicesPerChunk)
            {
                var slices = Math.Min(slicesPerChunk, header.VoxelCountZ - firstSlice);
                var chunk = new byte[header.SliceSizeInBytes * slices];
                var read = 0;
                while (read < chunk.Length)
                {
                    var count = data.Read(chunk, read, chunk.Length - read);
                    if (count <= 0)
                    {
                        throw new EndOfStreamException($"The voxel data end after {(long)firstSlice * header.SliceSizeInBytes + read} of {header.VolumeSizeInBytes} bytes ({header}).");
                    }

                    read += count;
                }

                chunks.Add(chunk);
            }

            return chunks.ToArray();
        }
    }
}
