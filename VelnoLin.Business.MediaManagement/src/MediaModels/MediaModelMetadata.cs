using System;
using System.Security.Cryptography;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Extensions.Media.Contracts;

namespace VelnoLin.Business.MediaManagement.MediaModels
{
    /// <summary>
    /// The external metadata the media models keep beside their records, in the namespace of the media
    /// models ("OWS.Internal.MediaBaseModel", kept per medium under the target type
    /// <see cref="IMediaBaseModel"/>), and the hash of imported data.
    /// </summary>
    internal static class MediaModelMetadata
    {
        internal const string NamespaceName = "OWS.Internal.MediaBaseModel";

        /// <summary>The display state (rotation, mirroring) stored for the raster image, or null.</summary>
        internal static RasterImageMetadata TryLoadRasterImageMetadata(INamespaceRepository namespaceRepository, Guid mediaGuid)
        {
            return namespaceRepository.GetNamespaceFor(NamespaceName).TryLoadMetadataFor(mediaGuid, typeof(IMediaBaseModel), typeof(RasterImageMetadata)) as RasterImageMetadata;
        }

        internal static void StoreRasterImageMetadata(INamespaceRepository namespaceRepository, Guid mediaGuid, RasterImageMetadata metadata)
        {
            namespaceRepository.GetNamespaceFor(NamespaceName).StoreMetadataFor(metadata, typeof(IMediaBaseModel), mediaGuid);
        }

        /// <summary>The voxel layout stored for the volume, or null.</summary>
        internal static VolumeHeader? TryLoadVolumeHeader(INamespaceRepository namespaceRepository, Guid mediaGuid)
        {
            var stored = namespaceRepository.GetNamespaceFor(NamespaceName).TryLoadMetadataFor(mediaGuid, typeof(IMediaBaseModel), typeof(VolumeHeaderMetadata)) as VolumeHeaderMetadata;
            return stored?.ToHeader();
        }

        internal static void StoreVolumeHeader(INamespaceRepository namespaceRepository, Guid mediaGuid, VolumeHeader header)
        {
            namespaceRepository.GetNamespaceFor(NamespaceName).StoreMetadataFor(VolumeHeaderMetadata.From(header), typeof(IMediaBaseModel), mediaGuid);
        }

        /// <summary>The label stored for the mesh, or null.</summary>
        internal static MeshMetadata TryLoadMeshMetadata(INamespaceRepository namespaceRepository, Guid mediaGuid)
        {
            return namespaceRepository.GetNamespaceFor(NamespaceName).TryLoadMetadataFor(mediaGuid, typeof(IMediaBaseModel), typeof(MeshMetadata)) as MeshMetadata;
        }

        internal static void StoreMeshMetadata(INamespaceRepository namespaceRepository, Guid mediaGuid, MeshMetadata metadata)
        {
            namespaceRepository.GetNamespaceFor(NamespaceName).StoreMetadataFor(metadata, typeof(IMediaBaseModel), mediaGuid);
        }

        /// <summary>The hash of imported data (SHA-256, lower-case hex) by which a second import of the same data is found.</summary>
        internal static string ComputeHash(byte[] data)
        {
            using (var sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }

    /// <summary>What a mesh shows (upper jaw, lower jaw, ...) as stored metadata.</summary>
    public class MeshMetadata
    {
        public CadCamMeshDescriptor MeshDescriptor { get; set; }
    }

    /// <summary>The voxel layout of a volume as stored metadata.</summary>
    public class VolumeHeaderMetadata
    {
        public int VoxelCountX { get; set; }

        public int VoxelCountY { get; set; }

        public int VoxelCountZ { get; set; }

        public double VoxelSizeX { get; set; }

        public double VoxelSizeY { get; set; }

        public double VoxelSizeZ { get; set; }

        public int BitsPerVoxel { get; set; }

        public int DataBitsPerVoxel { get; set; }

        internal static VolumeHeaderMetadata From(VolumeHeader header) => new VolumeHeaderMetadata
        {
            VoxelCountX = header.VoxelCountX,
            VoxelCountY = header.VoxelCountY,
            VoxelCountZ = header.VoxelCountZ,
            VoxelSizeX = header.VoxelSizeX,
            VoxelSizeY = header.VoxelSizeY,
            VoxelSizeZ = header.VoxelSizeZ,
            BitsPerVoxel = header.BitsPerVoxel,
            DataBitsPerVoxel = header.DataBitsPerVoxel
        };

        internal VolumeHeader ToHeader() => new VolumeHeader(VoxelCountX, VoxelCountY, VoxelCountZ, VoxelSizeX, VoxelSizeY, VoxelSizeZ, BitsPerVoxel, DataBitsPerVoxel);
    }
}
