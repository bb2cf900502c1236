using System;

namespace VelnoLin.Tools.Extensions.Media.Contracts
{
    /// <summary>
    /// The layout of a volume's voxel data: voxel counts, voxel sizes (mm), bits allocated per
    /// voxel and the bits of those that carry data. Slices are stored one after another, rows
    /// without padding, each voxel in whole bytes.
    /// </summary>
    public struct VolumeHeader : IEquatable<VolumeHeader>
    {
        public VolumeHeader(int voxelCountX, int voxelCountY, int voxelCountZ,
                            double voxelSizeX, double voxelSizeY, double voxelSizeZ,
                            int bitsPerVoxel, int dataBitsPerVoxel)
        {
            // Zero counts are allowed and give a size of 0 bytes.
            if (voxelCountX < 0 || voxelCountY < 0 || voxelCountZ < 0)
                throw new ArgumentOutOfRangeException(nameof(voxelCountX), "Voxel counts cannot be negative.");
            if (bitsPerVoxel <= 0)
                throw new ArgumentOutOfRangeException(nameof(bitsPerVoxel), bitsPerVoxel, "Bits per voxel must be positive.");
            // Data bits may be fewer than the allocated bits, for example 12 data bits in 16.
            if (dataBitsPerVoxel <= 0 || dataBitsPerVoxel > bitsPerVoxel)
                throw new ArgumentOutOfRangeException(nameof(dataBitsPerVoxel), dataBitsPerVoxel, "Data bits must be positive and no more than the bits per voxel.");

            VoxelCountX = voxelCountX;
            VoxelCountY = voxelCountY;
            VoxelCountZ = voxelCountZ;
            VoxelSizeX = voxelSizeX;
            VoxelSizeY = voxelSizeY;
            VoxelSizeZ = voxelSizeZ;
            BitsPerVoxel = bitsPerVoxel;
            DataBitsPerVoxel = dataBitsPerVoxel;
        }

        public int VoxelCountX { get; }

        public int VoxelCountY { get; }

        public int VoxelCountZ { get; }

        public double VoxelSizeX { get; }

        public double VoxelSizeY { get; }

        public double VoxelSizeZ { get; }

        public int BitsPerVoxel { get; }

        public int DataBitsPerVoxel { get; }

        /// <summary>Bits per voxel rounded up to whole bytes (12 bits take 2 bytes).</summary>
        public int BytesPerVoxel => (BitsPerVoxel + 7) / 8;

        /// <summary>
        /// Cast to long before multiplying, so large slices do not overflow int; 50000 x 50000
        /// voxels already exceed int.MaxValue.
        /// </summary>
        public long SliceSizeInBytes => (long)VoxelCountX * VoxelCountY * BytesPerVoxel;

        /// <summary>
        /// For example, 512 x 512 x 300 voxels at 2 bytes take 524288 bytes per slice and 157286400
        /// bytes in all.
        /// </summary>
        public long VolumeSizeInBytes => SliceSizeInBytes * VoxelCountZ;

        public bool Equals(VolumeHeader other) =>
            VoxelCountX == other.VoxelCountX && VoxelCountY == other.VoxelCountY && VoxelCountZ == other.VoxelCountZ &&
            VoxelSizeX.Equals(other.VoxelSizeX) && VoxelSizeY.Equals(other.VoxelSizeY) && VoxelSizeZ.Equals(other.VoxelSizeZ) &&
            BitsPerVoxel == other.BitsPerVoxel && DataBitsPerVoxel == other.DataBitsPerVoxel;

        public override bool Equals(object obj) => obj is VolumeHeader other && Equals(other);

        public override int GetHashCode()
        {
            // Unchecked so the multiplications wrap around instead of throwing in a checked build.
            unchecked
            {
                int hash = VoxelCountX;
                hash = (hash * 397) ^ VoxelCountY;
                hash = (hash * 397) ^ VoxelCountZ;
                hash = (hash * 397) ^ VoxelSizeX.GetHashCode();
                hash = (hash * 397) ^ VoxelSizeY.GetHashCode();
                hash = (hash * 397) ^ VoxelSizeZ.GetHashCode();
                hash = (hash * 397) ^ BitsPerVoxel;
                return (hash * 397) ^ DataBitsPerVoxel;
            }
        }

        public override string ToString() =>
            $"Volume {VoxelCountX}x{VoxelCountY}x{VoxelCountZ} voxels of {VoxelSizeX}x{VoxelSizeY}x{VoxelSizeZ} mm, {DataBitsPerVoxel}/{BitsPerVoxel} bits";
    }
}
