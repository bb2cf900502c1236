using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.Processing
{
    /// <summary>Histograms of volume data.</summary>
    public static class VolumeHistogramExtensions
    {
        /// <summary>
        /// Counts the voxel values of the volume: one bin per possible value of
        /// <see cref="IVolumeModel.DataBitsPerVoxel"/> bits. Every <paramref name="step"/>-th voxel
        /// is counted (1 counts all). Voxels of more than one byte are little endian; bits above the
        /// data bits are ignored.
        /// </summary>
        public static uint[] CreateHistogram(this IVolumeModel volume, int step)
        {
            if (volume == null)
                throw new ArgumentNullException(nameof(volume));
            if (step < 1)
                throw new ArgumentOutOfRangeException(nameof(step), step, "The step must be at least 1.");

            int dataBits = volume.DataBitsPerVoxel > 0 ? Math.Min(volume.DataBitsPerVoxel, 16) : 8 * Math.Max(1, Math.Min(volume.BytesPerVoxel, 2));
            int bytesPerVoxel = Math.Max(1, volume.BytesPerVoxel);
            int mask = (1 << dataBits) - 1;
            uint[] histogram = new uint[1 << dataBits];

            long voxelIndex = 0;
            for (int chunk = 0; chunk < volume.ChunkCount; chunk++)
            {
                byte[] buffer = volume.GetChunkBuffer(chunk);
                if (buffer == null)
                    continue;
                for (int offset = 0; offset + bytesPerVoxel <= buffer.Length; offset += bytesPerVoxel, voxelIndex++)
                {
                    if (voxelIndex % step != 0)
                        continue;
                    int value = buffer[offset];
                    if (bytesPerVoxel > 1)
                        value |= buffer[offset + 1] << 8;
                    histogram[value & mask]++;
                }
            }

            return histogram;
        }
    }
}
