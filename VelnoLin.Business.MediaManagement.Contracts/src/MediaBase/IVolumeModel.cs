using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A 3D volume (voxel data split into chunks).
    /// </summary>
    public interface IVolumeModel : IMediaBaseModel
    {
        VolumeHeader? Header { get; }

        int BitsPerVoxel { get; }

        int BytesPerVoxel { get; }

        int DataBitsPerVoxel { get; }

        int ChunkCount { get; }

        Rect3D Extent { get; }

        PanoramaRegion PanoramaCurve { get; set; }

        Pose3D? PatientPoseRelativeToDevice { get; set; }

        ValueWithFallback<Pose3D> VolumePoseRelativeToDevice { get; }

        GrayscaleAdjustment EffectiveGrayscaleAdjustment { get; set; }

        int VoxelCountX { get; }

        int VoxelCountY { get; }

        int VoxelCountZ { get; }

        double VoxelSizeX { get; }

        double VoxelSizeY { get; }

        double VoxelSizeZ { get; }

        bool IsAxeosVolume { get; }

        IList<IMaterialInformation> MaterialInformation { get; }

        byte[] GetChunkBuffer(int chunkIndex);

        byte[][] GetChunkBuffers();

        /// <summary>All chunks copied end to end into one buffer; check <see cref="VolumeFitsInContinuousBuffer"/> first.</summary>
        byte[] GetContinuousVolumeBuffer();

        /// <summary>True if all chunks together fit into one array.</summary>
        bool VolumeFitsInContinuousBuffer();

        IntPtr GetChunkPointer(int chunkIndex);

        IntPtr[] GetVolumeSlices();

        void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream data);

        /// <summary>
        /// Takes over imported voxel data laid out as volumeHeader describes.
        /// </summary>
        void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport = null, string precomputedHash = null);

        /// <summary>
        /// Takes over imported voxel data; with <paramref name="anonymize"/> the patient data held in
        /// the acquisition info are not taken over.
        /// </summary>
        void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool anonymize);

        /// <summary>
        /// Takes over voxel data of a volume stored in an older form.
        /// </summary>
        void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream);
    }
}
