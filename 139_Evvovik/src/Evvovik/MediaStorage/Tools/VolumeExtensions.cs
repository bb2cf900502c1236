using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace Evvovik.MediaStorage.Tools
{
    /// <summary>
    ///     Includes extensions for a <see cref="IVolumeModel" />.
    /// </summary>
    public abstract class VolumeExtensions
    {
        /// <summary>
        ///     Returns the full size for all chunks.
        /// </summary>
        /// <param name="volume">Volume to get full buffer size from.</param>
        /// <returns>Returns the full size for all chunks.</returns>
        private static long GetFullBufferSize(IVolumeModel volume) => ((byte[][]) volume.GetChunkBuffers()).Sum(slice => (long) slice.Length);

        /// <summary>
        ///     Is true, when this volume is small enough to be loaded into single chunk buffer, otherwise false.
        /// </summary>
        /// <param name="volume">Volume to check.</param>
        /// <returns>True, if this volume is small enough to be loaded into a single chunk buffer.</returns>
        public static bool VolumeFitsInContinuousBuffer(IVolumeModel volume) => GetFullBufferSize(volume) <= int.MaxValue - 56;

        /// <summary>
        ///     Puts all chunk buffers into a continuous buffer for use as ImageJ implementation.
        /// </summary>
        /// <param name="volume">Volume to return continuous buffer from.</param>
        /// <returns>Returns the continuous (full) buffer for this volume.</returns>
        public static byte[] GetContinuousVolumeBuffer(IVolumeModel volume)
        {
            // The total is summed as long so the check against the array limit does not wrap
            // around. Callers should test VolumeFitsInContinuousBuffer first, because an oversized
            // total cannot be allocated as a single array.
            var allBuffers = new byte[GetFullBufferSize(volume)];
            // An int offset is enough, because the total was already limited to at most
            // int.MaxValue - 56.
            var currentOffset = 0;

            // The chunk buffers are fetched a second time here; the copy assumes they are the same
            // buffers, in the same order and of the same lengths, as the ones summed above.
            foreach (var dataSlice in (byte[][]) volume.GetChunkBuffers())
            {
                // Chunks are placed end to end in enumeration order, so a chunk of length zero
                // adds nothing and leaves the offset where it was.
                Array.Copy(dataSlice, 0, allBuffers, currentOffset, dataSlice.Length);
                currentOffset += dataSlice.Length;
            }

            return allBuffers;
        }
    }
}
