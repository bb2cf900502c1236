/*
 * Copies voxel counts, voxel sizes and bit depths from a VolumeHeader into a read-only public
 * object, so later changes to the header do not show through.
 */
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace Evvovik.Api.Planning.V4.MediaModelTypes
{
    public class VolumeHeaderInfo
    {
        internal VolumeHeaderInfo(VolumeHeader owsVolumeHeader)
        {
            // A null header throws here.
            VoxelCountX = owsVolumeHeader.VoxelCountX;
            VoxelCountY = owsVolumeHeader.VoxelCountY;
            VoxelCountZ = owsVolumeHeader.VoxelCountZ;
            VoxelSizeX = owsVolumeHeader.VoxelSizeX;
            VoxelSizeY = owsVolumeHeader.VoxelSizeY;
            VoxelSizeZ = owsVolumeHeader.VoxelSizeZ;
            BitsPerVoxel = owsVolumeHeader.BitsPerVoxel;
            DataBitsPerVoxel = owsVolumeHeader.DataBitsPerVoxel;
        }

        public int VoxelCountX { get; private set; }
        public int VoxelCountY { get; private set; }
        public int VoxelCountZ { get; private set; }
        public double VoxelSizeX { get; private set; }
        public double VoxelSizeY { get; private set; }
        public double VoxelSizeZ { get; private set; }
        public int BitsPerVoxel { get; private set; }
        public int DataBitsPerVoxel { get; private set; }
        /// <summary>
        /// Rounds bits up to whole bytes: 12 bits gives (12 + 7) / 8 = 2, 16 gives 2, 8 gives 1 and
        /// 0 gives 0.
        /// </summary>
        public int BytesPerVoxel { get { return ((BitsPerVoxel + 7)/8); } }
    }
}
