/*
 * Wraps an existing IVolumeModel and presents it as a volume that is also the root of its own
 * media tree. Almost every property and method simply forwards to the wrapped volume, read through
 * InternalVolume. The exceptions are Guid, which is copied once at construction; RootNode, which
 * returns the wrapper itself; and an empty finding hook. Patient-related calls go to the wrapped
 * volume's own root node rather than to the wrapper. Subclasses must implement Update and can
 * notify listeners through RaisePropertyChanged, since changes on the wrapped volume are not
 * relayed here. Disposal only sets a local flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Types;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.IO;

namespace Evvovik.Sidexis.Business.Common.Media
{
    public abstract partial class EvvovikVolumeModel : IVolumeModel, IMediaBaseModelRoot
    {
        #region backing fields

        /// <summary>
        /// Set once by Dispose(bool); nothing in this class reads it, and IsDisposed does not
        /// report it.
        /// </summary>
        private bool disposedValue;
        /// <summary>
        /// Copied from the wrapped volume at construction, so Guid keeps returning this value and
        /// never re-reads the wrapped volume.
        /// </summary>
        private readonly Guid guid;
        private readonly IVolumeModel volume;

        #endregion

        #region constructor

        /// <summary>
        /// volume must not be null: volume.Guid is read before any field is assigned, so a null
        /// argument throws a NullReferenceException at that point.
        /// </summary>
        protected EvvovikVolumeModel(IVolumeModel volume)
        {
            guid = volume.Guid;
            this.volume = volume;
        }

        #endregion

        /// <summary>
        /// Raised only through RaisePropertyChanged; no code here subscribes to the wrapped volume,
        /// so its changes reach listeners only if a subclass raises them.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// No base behaviour exists; each subclass decides what updating means.
        /// </summary>
        public abstract void Update();

        public IAcquisitionInfo AcquisitionInfo => InternalVolume.AcquisitionInfo;

        public IAcquisitionInfoSource AcquisitionInfoSource => InternalVolume.AcquisitionInfoSource;

        public int BitsPerVoxel => InternalVolume.BitsPerVoxel;

        public int BytesPerVoxel => InternalVolume.BytesPerVoxel;

        public ulong CalculatedMemorySize => InternalVolume.CalculatedMemorySize;

        public IEnumerable<IMediaBaseModel> ChildNodes => InternalVolume.ChildNodes;

        public int ChunkCount => InternalVolume.ChunkCount;

        public ClassicRegionCollection ClassicRegions
        {
            get => InternalVolume.ClassicRegions;
            set => InternalVolume.ClassicRegions = value;
        }

        public DateTime CreationTimeStamp
        {
            get => InternalVolume.CreationTimeStamp;
            set => InternalVolume.CreationTimeStamp = value;
        }

        public double? CustomDap
        {
            get => InternalVolume.CustomDap;
            set => InternalVolume.CustomDap = value;
        }

        public string CustomRegion => InternalVolume.CustomRegion;

        public int DataBitsPerVoxel => InternalVolume.DataBitsPerVoxel;

        public double? EffectiveDap => InternalVolume.EffectiveDap;

        public virtual GrayscaleAdjustment EffectiveGrayscaleAdjustment
        {
            get => InternalVolume.EffectiveGrayscaleAdjustment;
            set => InternalVolume.EffectiveGrayscaleAdjustment = value;
        }

        public string EffectiveRegion => InternalVolume.EffectiveRegion;

        public string EffectiveTakeType => InternalVolume.EffectiveTakeType;

        public Rect3D Extent => InternalVolume.Extent;

        public string FilePath => InternalVolume.FilePath;

        public string FileType => InternalVolume.FileType;

        /// <summary>
        /// Returns the captured field rather than InternalVolume.Guid.
        /// </summary>
        public Guid Guid => guid;

        public bool HasFinding => InternalVolume.HasFinding;

        public VolumeHeader? Header => InternalVolume.Header;

        public int Id => InternalVolume.Id;

        public string ImportHash => InternalVolume.ImportHash;

        public bool IsAllowedToSetCustomDap => InternalVolume.IsAllowedToSetCustomDap;

        public bool IsDeleted => InternalVolume.IsDeleted;

        public bool IsHidden => InternalVolume.IsHidden;

        public MediaState State => InternalVolume.State;

        /// <summary>
        /// Explicit interface implementation, so this property is reachable only through an
        /// IMediaBaseModel reference, not on the wrapper type.
        /// </summary>
        bool? IMediaBaseModel.IsReimport { get => InternalVolume.IsReimport; set => InternalVolume.IsReimport = value; }

        public bool IsInitial
        {
            get => InternalVolume.IsInitial;
            set => InternalVolume.IsInitial = value;
        }

        public bool IsLoaded
        {
            get => InternalVolume.IsLoaded;
            set => InternalVolume.IsLoaded = value;
        }

        public bool IsOutsourced => InternalVolume.IsOutsourced;

        public IMediaBaseDescriptorModel MediaDescriptor => InternalVolume.MediaDescriptor;

        public MixinContainer MixinContainer => InternalVolume.MixinContainer;

        public string Name
        {
            get => InternalVolume.Name;
            set => InternalVolume.Name = value;
        }

        /// <summary>
        /// The Obsolete attribute makes callers get a compiler warning; the value is still
        /// forwarded.
        /// </summary>
        [Obsolete("Use 'TryGetOrderFromTree' instead.")]
        public IOrderModel? Order => InternalVolume.Order;

        public virtual PanoramaRegion PanoramaCurve
        {
            get => InternalVolume.PanoramaCurve;
            set => InternalVolume.PanoramaCurve = value;
        }

        public IMediaBaseModel? ParentNode => InternalVolume.ParentNode;

        /// <summary>
        /// Read from the wrapped volume's root node, not from RootNode, which is this wrapper, so
        /// the two root views can differ.
        /// </summary>
        public IPatientModel? Patient => InternalVolume.RootNode.Patient;

        public virtual Pose3D? PatientPoseRelativeToDevice
        {
            get => InternalVolume.PatientPoseRelativeToDevice;
            set => InternalVolume.PatientPoseRelativeToDevice = value;
        }

        public BitmapSource PreviewImage
        {
            get => InternalVolume.PreviewImage;
            set => InternalVolume.PreviewImage = value;
        }

        /// <summary>
        /// Returning this makes the wrapper the root of its tree for callers, while patient reads
        /// and writes still go to the wrapped volume's root.
        /// </summary>
        public IMediaBaseModelRoot RootNode => this;

        public string Vendor
        {
            get => InternalVolume.Vendor;
            set => InternalVolume.Vendor = value;
        }

        public ValueWithFallback<Pose3D> VolumePoseRelativeToDevice => InternalVolume.VolumePoseRelativeToDevice;

        public int VoxelCountX => InternalVolume.VoxelCountX;

        public int VoxelCountY => InternalVolume.VoxelCountY;

        public int VoxelCountZ => InternalVolume.VoxelCountZ;

        public bool IsAxeosVolume => InternalVolume.IsAxeosVolume;

        public IList<IMaterialInformation> MaterialInformation => InternalVolume.MaterialInformation;

        public double VoxelSizeX => InternalVolume.VoxelSizeX;

        public double VoxelSizeY => InternalVolume.VoxelSizeY;

        public double VoxelSizeZ => InternalVolume.VoxelSizeZ;

        /// <summary>
        /// Reports the wrapped volume's state, so calling Dispose on the wrapper leaves this
        /// unchanged.
        /// </summary>
        public bool IsDisposed => InternalVolume.IsDisposed;

        public bool? WasCreatedOnSite => InternalVolume.WasCreatedOnSite;

        /// <summary>
        /// Single access point for subclasses to reach the wrapped volume; it always returns the
        /// instance given to the constructor.
        /// </summary>
        protected IVolumeModel InternalVolume => volume;

        public string DefaultFileType => InternalVolume.DefaultFileType;

        public IEnumerable<MemCostToken> CalcLoadMemCost()
        {
            return InternalVolume.CalcLoadMemCost();
        }

        /// <summary>
        /// Forwarded to the wrapped volume's root node, the same target used by SetPatient and
        /// UpdateAnatomicRegions.
        /// </summary>
        public void ConfirmMediaHasNoPatient(string storagePath)
        {
            InternalVolume.RootNode.ConfirmMediaHasNoPatient(storagePath);
        }

        /// <summary>
        /// Empty body: finding changes trigger nothing here, whereas RefreshFindingRelatedData does
        /// forward.
        /// </summary>
        public void UpdateOnFindingCreatedOrModified()
        {
        }

        public void CreateOrRefreshPreviewImage()
        {
            InternalVolume.CreateOrRefreshPreviewImage();
        }

        public void CreateSnapshotIfNecessary()
        {
            InternalVolume.CreateSnapshotIfNecessary();
        }

        /// <summary>
        /// chunkIndex is passed unchanged; any range check is left to the wrapped volume, with
        /// valid indices presumably bounded by ChunkCount.
        /// </summary>
        public byte[] GetChunkBuffer(int chunkIndex)
        {
            return InternalVolume.GetChunkBuffer(chunkIndex);
        }

        public byte[][] GetChunkBuffers()
        {
            return InternalVolume.GetChunkBuffers();
        }

        public IntPtr GetChunkPointer(int chunkIndex)
        {
            return InternalVolume.GetChunkPointer(chunkIndex);
        }

        public IntPtr[] GetVolumeSlices()
        {
            return InternalVolume.GetVolumeSlices();
        }

        /// <summary>
        /// Optional arguments are forwarded as given, including null for isImport and
        /// precomputedHash.
        /// </summary>
        public void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport = null, string? precomputedHash = null)
        {
            InternalVolume.Import(volumeHeader, acquisitionInfoSource, data, isImport, precomputedHash);
        }

        public void Load()
        {
            InternalVolume.Load();
        }

        public void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream data)
        {
            InternalVolume.Load(acquisitionInfoSource, data);
        }

        public void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream)
        {
            InternalVolume.Migrate(volumeHeader, acquisitionInfoSource, volumeStream);
        }

        /// <summary>
        /// Forwarded as is; the wrapper keeps no pin count of its own, so matching Pin and Unpin
        /// calls is left to the wrapped volume.
        /// </summary>
        public void Pin()
        {
            InternalVolume.Pin();
        }

        public void RefreshFindingRelatedData()
        {
            InternalVolume.RefreshFindingRelatedData();
        }

        public void RefreshMediaBaseMetadata()
        {
            InternalVolume.RefreshMediaBaseMetadata();
        }

        public void RefreshMetadata()
        {
            InternalVolume.RefreshMetadata();
        }

        public void ReplacePreviewImage(BitmapSource replacementImage)
        {
            InternalVolume.ReplacePreviewImage(replacementImage);
        }

        /// <summary>
        /// Goes to the wrapped volume's root node, which is where Patient is read from.
        /// </summary>
        public void SetPatient(IPatientModel patientModel)
        {
            InternalVolume.RootNode.SetPatient(patientModel);
        }

        public void SharpenDescriptorIfPossible()
        {
            InternalVolume.SharpenDescriptorIfPossible();
        }

        public void Unpin()
        {
            InternalVolume.Unpin();
        }

        public void UpdateAnatomicRegions(string updatedAnatomicRegions)
        {
            InternalVolume.RootNode.UpdateAnatomicRegions(updatedAnatomicRegions);
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler that unsubscribes between the null
        /// check and the call cannot cause a null invocation.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var eventDispatcher = PropertyChanged;
            if (eventDispatcher != null)
            {
                eventDispatcher(this, eventArgs);
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Only flips the flag the first time; the disposing argument is not used, and the wrapped
        /// volume is not disposed here. Subclasses can override this to release their own state.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        /// <summary>
        /// SuppressFinalize stops a finalizer declared in a derived type from running after an
        /// explicit Dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

}
