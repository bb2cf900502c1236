using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Types;
using VelnoLin.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// The base class of the volume media of the media management (a 3D scan held in voxel
    /// chunks). Callers tell volume media from other media by this class
    /// (<c>medium is VolumeModel</c>); the storage-backed volume implementations derive from it.
    /// </summary>
    public abstract class VolumeModel : IVolumeModel
    {
        public abstract Guid Guid { get; }

        public abstract MixinContainer MixinContainer { get; }

        public abstract event PropertyChangedEventHandler PropertyChanged;

        public abstract void Dispose();

        public abstract VolumeHeader? Header { get; }

        public abstract int BitsPerVoxel { get; }

        public abstract int BytesPerVoxel { get; }

        public abstract int DataBitsPerVoxel { get; }

        public abstract int ChunkCount { get; }

        public abstract Rect3D Extent { get; }

        public abstract PanoramaRegion PanoramaCurve { get; set; }

        public abstract Pose3D? PatientPoseRelativeToDevice { get; set; }

        public abstract ValueWithFallback<Pose3D> VolumePoseRelativeToDevice { get; }

        public abstract GrayscaleAdjustment EffectiveGrayscaleAdjustment { get; set; }

        public abstract int VoxelCountX { get; }

        public abstract int VoxelCountY { get; }

        public abstract int VoxelCountZ { get; }

        public abstract double VoxelSizeX { get; }

        public abstract double VoxelSizeY { get; }

        public abstract double VoxelSizeZ { get; }

        public abstract bool IsAxeosVolume { get; }

        public abstract IList<IMaterialInformation> MaterialInformation { get; }

        public abstract byte[] GetChunkBuffer(int chunkIndex);

        public abstract byte[][] GetChunkBuffers();

        public abstract byte[] GetContinuousVolumeBuffer();

        public abstract bool VolumeFitsInContinuousBuffer();

        public abstract IntPtr GetChunkPointer(int chunkIndex);

        public abstract IntPtr[] GetVolumeSlices();

        public abstract void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream data);

        public abstract void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport = null, string precomputedHash = null);

        public abstract void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool anonymize);

        public abstract void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream);

        public abstract int Id { get; }

        public abstract string Name { get; set; }

        public abstract DateTime CreationTimeStamp { get; set; }

        public abstract IMediaBaseDescriptorModel MediaDescriptor { get; }

        public abstract IMediaBaseModelRoot RootNode { get; }

        public abstract IMediaBaseModel ParentNode { get; }

        public abstract IEnumerable<IMediaBaseModel> ChildNodes { get; }

        public abstract IOrderModel Order { get; }

        public abstract string CustomRegion { get; }

        public abstract ClassicRegionCollection ClassicRegions { get; set; }

        public abstract string EffectiveRegion { get; }

        public abstract string EffectiveTakeType { get; }

        public abstract double? CustomDap { get; set; }

        public abstract double? EffectiveDap { get; }

        public abstract bool IsAllowedToSetCustomDap { get; }

        public abstract IAcquisitionInfo AcquisitionInfo { get; }

        public abstract IAcquisitionInfoSource AcquisitionInfoSource { get; }

        public abstract ulong CalculatedMemorySize { get; }

        public abstract string FilePath { get; }

        public abstract string FileType { get; }

        public abstract string DefaultFileType { get; }

        public abstract string ImportHash { get; }

        public abstract bool HasFinding { get; }

        public abstract bool IsDeleted { get; }

        public abstract bool IsHidden { get; }

        public abstract MediaState State { get; }

        public abstract bool IsInitial { get; set; }

        public abstract bool? IsReimport { get; set; }

        public abstract bool IsLoaded { get; set; }

        public abstract bool IsOutsourced { get; }

        public abstract bool IsDisposed { get; }

        public abstract bool? WasCreatedOnSite { get; }

        public abstract BitmapSource PreviewImage { get; set; }

        public abstract string Vendor { get; set; }

        public abstract void Update();

        public abstract IEnumerable<MemCostToken> CalcLoadMemCost();

        public abstract void Load();

        public abstract void Pin();

        public abstract void Unpin();

        public abstract void AddChild(IMediaBaseModel child);

        public abstract void CreateOrRefreshPreviewImage();

        public abstract void CreateSnapshotIfNecessary();

        public abstract void ReplacePreviewImage(BitmapSource replacementImage);

        public abstract void RefreshFindingRelatedData();

        public abstract void RefreshMediaBaseMetadata();

        public abstract void RefreshMetadata();

        public abstract void UpdateOnFindingCreatedOrModified();

        public abstract void SharpenDescriptorIfPossible();

        public abstract void UpdateAnatomicRegions(string updatedAnatomicRegions);
    }
}
