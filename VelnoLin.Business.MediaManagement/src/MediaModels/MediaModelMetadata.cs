using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Types;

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

        /// <summary>The adjustments stored for the volume (panorama curve, patient pose, gray value window), or null.</summary>
        internal static VolumeAdjustmentMetadata TryLoadVolumeAdjustments(INamespaceRepository namespaceRepository, Guid mediaGuid)
        {
            return namespaceRepository.GetNamespaceFor(NamespaceName).TryLoadMetadataFor(mediaGuid, typeof(IMediaBaseModel), typeof(VolumeAdjustmentMetadata)) as VolumeAdjustmentMetadata;
        }

        internal static void StoreVolumeAdjustments(INamespaceRepository namespaceRepository, Guid mediaGuid, VolumeAdjustmentMetadata adjustments)
        {
            namespaceRepository.GetNamespaceFor(NamespaceName).StoreMetadataFor(adjustments, typeof(IMediaBaseModel), mediaGuid);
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

    /// <summary>
    /// What was set for a volume in place of its acquisition's values, as stored metadata: the panorama curve, the
    /// patient's pose relative to the device and the gray value window; null for what was not set.
    /// </summary>
    public class VolumeAdjustmentMetadata
    {
        public PanoramaCurveMetadata PanoramaCurve { get; set; }

        public PoseMetadata PatientPoseRelativeToDevice { get; set; }

        public GrayscaleAdjustmentMetadata GrayscaleAdjustment { get; set; }

        internal static VolumeAdjustmentMetadata From(PanoramaRegion panoramaCurve, Pose3D? patientPose, GrayscaleAdjustment grayscaleAdjustment) => new VolumeAdjustmentMetadata
        {
            PanoramaCurve = panoramaCurve == null ? null : PanoramaCurveMetadata.From(panoramaCurve),
            PatientPoseRelativeToDevice = patientPose.HasValue ? PoseMetadata.From(patientPose.Value) : null,
            GrayscaleAdjustment = grayscaleAdjustment == null ? null : GrayscaleAdjustmentMetadata.From(grayscaleAdjustment)
        };
    }

    /// <summary>A panorama curve as stored metadata; <see cref="ControlPoints"/> is null for a region without spline.</summary>
    public class PanoramaCurveMetadata
    {
        public Vector3D Up { get; set; }

        public double Thickness { get; set; }

        public double Height { get; set; }

        public List<Point3D> ControlPoints { get; set; }

        public double RotationZ { get; set; }

        public Vector TranslationXY { get; set; }

        public double SplineRoiOffset { get; set; }

        internal static PanoramaCurveMetadata From(PanoramaRegion region) => new PanoramaCurveMetadata
        {
            Up = region.Up,
            Thickness = region.Thickness,
            Height = region.Height,
            ControlPoints = region.Spline?.ControlPoints.ToList(),
            RotationZ = region.Spline?.RotationZ ?? 0,
            TranslationXY = region.Spline?.TranslationXY ?? new Vector(),
            SplineRoiOffset = region.SplineRoiOffset
        };

        internal PanoramaRegion ToRegion() =>
            new PanoramaRegion(Up, Thickness, Height, ControlPoints == null ? null : new OwsSpline(ControlPoints, RotationZ, TranslationXY), SplineRoiOffset);
    }

    /// <summary>A pose as stored metadata.</summary>
    public class PoseMetadata
    {
        public double Roll { get; set; }

        public double Pitch { get; set; }

        public double Yaw { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        internal static PoseMetadata From(Pose3D pose) => new PoseMetadata { Roll = pose.Roll, Pitch = pose.Pitch, Yaw = pose.Yaw, X = pose.X, Y = pose.Y, Z = pose.Z };

        internal Pose3D ToPose() => new Pose3D(Roll, Pitch, Yaw, X, Y, Z);
    }

    /// <summary>A gray value window as stored metadata.</summary>
    public class GrayscaleAdjustmentMetadata
    {
        public double RelativeCenter { get; set; }

        public double RelativeWidth { get; set; }

        public double BoneShiftValue { get; set; }

        internal static GrayscaleAdjustmentMetadata From(GrayscaleAdjustment adjustment) =>
            new GrayscaleAdjustmentMetadata { RelativeCenter = adjustment.RelativeCenter, RelativeWidth = adjustment.RelativeWidth, BoneShiftValue = adjustment.BoneShiftValue };

        internal GrayscaleAdjustment ToAdjustment() => new GrayscaleAdjustment(RelativeCenter, RelativeWidth, BoneShiftValue);
    }
}
