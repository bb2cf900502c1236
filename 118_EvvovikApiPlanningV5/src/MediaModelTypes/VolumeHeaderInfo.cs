using System.Windows.Media.Media3D;

namespace Evvovik.Api.Planning.V5.MediaModelTypes
{
    /// <summary>
    /// Immutable header of a volume's size and voxel format; no constructor is shown, so all fields
    /// keep their default values of zero.
    /// </summary>
    public class VolumeHeaderInfo
    {
        private readonly int _voxelCountY;
        private readonly int _voxelCountZ;
        private readonly double _voxelSizeX;
        private readonly double _voxelSizeY;
        private readonly double _voxelSizeZ;
        /// <summary>
        /// BitsPerVoxel is the storage width; DataBitsPerVoxel is how many of those bits carry
        /// data.
        /// </summary>
        private readonly int _bitsPerVoxel;
        private readonly int _dataBitsPerVoxel;
        /// <summary>
        /// Total voxel count is VoxelCountX * VoxelCountY * VoxelCountZ; with int counts, multiply
        /// as long so large volumes don't overflow.
        /// </summary>
        private readonly int _voxelCountX;

        internal VolumeHeaderInfo(VelnoLin.Tools.Extensions.Media.Contracts.VolumeHeader volumeHeader)
        {
            _voxelCountX = volumeHeader.VoxelCountX;
            _voxelCountY = volumeHeader.VoxelCountY;
            _voxelCountZ = volumeHeader.VoxelCountZ;
            _voxelSizeX = volumeHeader.VoxelSizeX;
            _voxelSizeY = volumeHeader.VoxelSizeY;
            _voxelSizeZ = volumeHeader.VoxelSizeZ;
            _bitsPerVoxel = volumeHeader.BitsPerVoxel;
            _dataBitsPerVoxel = volumeHeader.DataBitsPerVoxel;
        }

        /// <summary>
        /// Number of voxels along the x-Axis
        /// </summary>
        public int VoxelCountX { get { return _voxelCountX; } }

        /// <summary>
        /// Number of voxels along the y-Axis
        /// </summary>
        public int VoxelCountY { get { return _voxelCountY; } }

        /// <summary>
        /// Number of voxels along the z-Axis
        /// </summary>
        public int VoxelCountZ { get { return _voxelCountZ; } }

        /// <summary>
        /// Size of a deviceVolume Voxel in x-direction
        /// </summary>
        public double VoxelSizeX { get { return _voxelSizeX; } }

        /// <summary>
        /// Size of a deviceVolume Voxel in y-direction
        /// </summary>
        public double VoxelSizeY { get { return _voxelSizeY; } }

        /// <summary>
        /// Size of a deviceVolume Voxel in z-direction
        /// </summary>
        public double VoxelSizeZ { get { return _voxelSizeZ; } }

        /// <summary>
        /// Gets the number of bits per voxel. Hint: Always add 7 before dividing by 8 to get number of bytes driectly
        /// </summary>
        public int BitsPerVoxel { get { return _bitsPerVoxel; } }

        /// <summary>
        /// dataBits per voxel into a reserved multiple of 8 bit number
        /// </summary>
        public int DataBitsPerVoxel { get { return _dataBitsPerVoxel; } }

        /// <summary>
        /// Gets the number of bytes per voxel. This should always be used instead of dividing BitsPerVoxel by 8.
        /// </summary>
        public int BytesPerVoxel { get { return (BitsPerVoxel + 7) / 8; } }
    }
}
