using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// The volume media of the media management (a 3D scan held in voxel chunks). Callers tell volume
    /// media from other media by this class (<c>medium is VolumeModel</c>). The voxels are held in
    /// chunks of whole slices; they are read by the volume loader and written by the volume saver of
    /// the file type. The layout of the voxels (the header) is kept as external metadata of the medium.
    /// </summary>
    public class VolumeModel : MediaBaseModel, IVolumeModel
    {
        /// <summary>The most bytes one chunk holds (whole slices; a slice larger than this is a chunk of its own).</summary>
        internal const long MaxChunkSizeInBytes = 64L * 1024 * 1024;

        /// <summary>The most bytes one array can hold.</summary>
        private const long MaxArrayLength = 0x7FFFFFC7;

        private byte[][] _chunks = new byte[0][];
        private GCHandle[] _pinnedChunks = new GCHandle[0];
        private VolumeHeader? _header;
        private PanoramaRegion _panoramaCurve;
        private Pose3D? _patientPoseRelativeToDevice;
        private GrayscaleAdjustment _grayscaleAdjustment;
        private bool _adjustmentsRead;
        private bool _adjustmentsChanged;

        public VolumeModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public override string DefaultFileType => "DICOM.MultiFrame";

        protected override string SnapshotFileType => "DICOM.MultiFrame";

        /// <summary>The layout of the voxels; read from the stored metadata when not known from loaded data.</summary>
        public VolumeHeader? Header
        {
            get
            {
                if (!_header.HasValue && Id > 0)
                {
                    _header = MediaModelMetadata.TryLoadVolumeHeader(NamespaceRepository, Guid);
                }

                return _header;
            }
        }

        public int BitsPerVoxel => Header?.BitsPerVoxel ?? 0;

        public int BytesPerVoxel => Header?.BytesPerVoxel ?? 0;

        public int DataBitsPerVoxel => Header?.DataBitsPerVoxel ?? 0;

        public int ChunkCount => _chunks.Length;

        public Rect3D Extent => Header.HasValue
            ? new Rect3D(0, 0, 0, VoxelCountX * VoxelSizeX, VoxelCountY * VoxelSizeY, VoxelCountZ * VoxelSizeZ)
            : Rect3D.Empty;

        /// <summary>The panorama curve set for the volume (stored with it), else the first one the acquisition gives.</summary>
        public PanoramaRegion PanoramaCurve
        {
            get
            {
                ReadStoredAdjustments();
                return _panoramaCurve ?? AcquisitionInfo?.VolumeSpecific?.PanoramaRegions?.Values.FirstOrDefault();
            }
            set
            {
                ReadStoredAdjustments();
                _panoramaCurve = value;
                _adjustmentsChanged = true;
                OnPropertyChanged();
            }
        }

        /// <summary>The pose set for the patient (stored with the volume).</summary>
        public Pose3D? PatientPoseRelativeToDevice
        {
            get
            {
                ReadStoredAdjustments();
                return _patientPoseRelativeToDevice;
            }
            set
            {
                ReadStoredAdjustments();
                _patientPoseRelativeToDevice = value;
                _adjustmentsChanged = true;
                OnPropertyChanged();
                OnPropertyChanged(nameof(VolumePoseRelativeToDevice));
            }
        }

        /// <summary>The pose set for the patient, else the head pose the acquisition gives.</summary>
        public ValueWithFallback<Pose3D> VolumePoseRelativeToDevice => new ValueWithFallback<Pose3D>(PatientPoseRelativeToDevice, AcquisitionInfo?.VolumeSpecific?.HeadPose);

        /// <summary>The gray value window set for the volume (stored with it).</summary>
        public GrayscaleAdjustment EffectiveGrayscaleAdjustment
        {
            get
            {
                ReadStoredAdjustments();
                return _grayscaleAdjustment;
            }
            set
            {
                ReadStoredAdjustments();
                _grayscaleAdjustment = value;
                _adjustmentsChanged = true;
                OnPropertyChanged();
            }
        }

        public int VoxelCountX => Header?.VoxelCountX ?? 0;

        public int VoxelCountY => Header?.VoxelCountY ?? 0;

        public int VoxelCountZ => Header?.VoxelCountZ ?? 0;

        public double VoxelSizeX => Header?.VoxelSizeX ?? 0;

        public double VoxelSizeY => Header?.VoxelSizeY ?? 0;

        public double VoxelSizeZ => Header?.VoxelSizeZ ?? 0;

        /// <summary>True for a volume acquired by an Axeos device.</summary>
        public bool IsAxeosVolume => AcquisitionInfo?.General?.Hardware?.IndexOf("Axeos", StringComparison.OrdinalIgnoreCase) >= 0;

        public IList<IMaterialInformation> MaterialInformation => AcquisitionInfo?.VolumeSpecific?.MaterialInformation ?? new List<IMaterialInformation>();

        public override ulong CalculatedMemorySize => (ulong)_chunks.Sum(chunk => (long)chunk.Length);

        public byte[] GetChunkBuffer(int chunkIndex)
        {
            Load();
            return _chunks[chunkIndex];
        }

        public byte[][] GetChunkBuffers()
        {
            Load();
            return _chunks.ToArray();
        }

        public byte[] GetContinuousVolumeBuffer()
        {
            Load();
            if (!VolumeFitsInContinuousBuffer())
            {
                throw new InvalidOperationException($"The volume with Guid '{Guid}' is too large for one buffer.");
            }

            if (_chunks.Length == 1)
            {
                return _chunks[0];
            }

            var buffer = new byte[_chunks.Sum(chunk => (long)chunk.Length)];
            long offset = 0;
            foreach (var chunk in _chunks)
            {
                Buffer.BlockCopy(chunk, 0, buffer, (int)offset, chunk.Length);
                offset += chunk.Length;
            }

            return buffer;
        }

        public bool VolumeFitsInContinuousBuffer()
        {
            var size = IsLoaded ? _chunks.Sum(chunk => (long)chunk.Length) : Header?.VolumeSizeInBytes ?? 0;
            return size <= MaxArrayLength;
        }

        /// <summary>The address of the chunk's voxels; the chunks stay pinned while the voxels are loaded.</summary>
        public IntPtr GetChunkPointer(int chunkIndex)
        {
            Load();
            PinChunks();
            return _pinnedChunks[chunkIndex].AddrOfPinnedObject();
        }

        /// <summary>The address of every slice (in z order) inside the pinned chunks.</summary>
        public IntPtr[] GetVolumeSlices()
        {
            Load();
            var header = Header ?? throw new InvalidOperationException($"The volume with Guid '{Guid}' has no header.");
            PinChunks();
            var sliceSize = header.SliceSizeInBytes;
            var slices = new List<IntPtr>(header.VoxelCountZ);
            for (var chunkIndex = 0; chunkIndex < _chunks.Length; chunkIndex++)
            {
                var address = _pinnedChunks[chunkIndex].AddrOfPinnedObject();
                for (long offset = 0; offset + sliceSize <= _chunks[chunkIndex].Length && slices.Count < header.VoxelCountZ; offset += sliceSize)
                {
                    slices.Add(new IntPtr(address.ToInt64() + offset));
                }
            }

            return slices.ToArray();
        }

        /// <summary>Takes the stored voxels (laid out as the known header says) read by a loader.</summary>
        public void Load(IAcquisitionInfoSource acquisitionInfoSource, Stream data)
        {
            var header = Header ?? throw new InvalidOperationException($"The layout of the voxels of the volume with Guid '{Guid}' is not known.");
            TakeVoxels(header, acquisitionInfoSource, VolumeChunks.Read(data, header, MaxChunkSizeInBytes));
            IsDataDirty = false;
        }

        public void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool? isImport = null, string precomputedHash = null)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            if (data.LongLength < volumeHeader.VolumeSizeInBytes)
            {
                throw new ArgumentException($"{volumeHeader} needs {volumeHeader.VolumeSizeInBytes} bytes of voxels, but {data.LongLength} are given.", nameof(data));
            }

            TakeVoxels(volumeHeader, acquisitionInfoSource, VolumeChunks.Split(data, volumeHeader, MaxChunkSizeInBytes));
            if (isImport == true)
            {
                ImportHash = precomputedHash ?? MediaModelMetadata.ComputeHash(data);
            }

            MarkDataChanged();
        }

        /// <summary>Imports the voxels; with <paramref name="anonymize"/> the raw acquisition data (which hold the patient's data) are not taken.</summary>
        public void Import(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, byte[] data, bool anonymize)
        {
            Import(volumeHeader, anonymize && acquisitionInfoSource != null ? new AnonymousAcquisitionInfoSource(acquisitionInfoSource) : acquisitionInfoSource, data, true);
        }

        /// <summary>Takes the voxels of a volume stored in an older form (as its loader reads them).</summary>
        public void Migrate(VolumeHeader volumeHeader, IAcquisitionInfoSource acquisitionInfoSource, Stream volumeStream)
        {
            TakeVoxels(volumeHeader, acquisitionInfoSource, VolumeChunks.Read(volumeStream, volumeHeader, MaxChunkSizeInBytes));
            IsDataDirty = false;
        }

        /// <summary>Stores the record and the adjustments (panorama curve, patient pose, gray value window) when they changed.</summary>
        public override void Update()
        {
            base.Update();
            StoreAdjustmentsIfChanged();
        }

        internal override void SaveDataAndRecord()
        {
            base.SaveDataAndRecord();
            StoreAdjustmentsIfChanged();
        }

        protected override ulong EstimateDataSize() => IsLoaded ? CalculatedMemorySize : (ulong)(Header?.VolumeSizeInBytes ?? 0);

        /// <summary>Reads the voxels through the volume loader of the file type.</summary>
        protected override void LoadData()
        {
            var loader = LoaderSaverLocator?.GetVolumeLoader(FileType)
                         ?? throw new InvalidOperationException($"There is no volume loader for the file type '{FileType}' of the volume with Guid '{Guid}'.");
            loader.Load(this);
        }

        /// <summary>Writes the voxels through the volume saver of the file type (else the default one) and keeps the header as metadata.</summary>
        protected override void SaveData()
        {
            var saver = ChooseStorageFileType(fileType => LoaderSaverLocator?.GetVolumeSaver(fileType));
            var path = GetDataPath();
            MediaBase.FilePath = path;
            saver.Save(path, this);
            if (_header.HasValue)
            {
                MediaModelMetadata.StoreVolumeHeader(NamespaceRepository, Guid, _header.Value);
            }
        }

        protected override void SaveSnapshot(string snapshotFileType, string snapshotPath)
        {
            var saver = LoaderSaverLocator?.GetVolumeSaver(snapshotFileType);
            if (saver == null)
            {
                Logger.Warn($"There is no volume saver for '{snapshotFileType}'; no snapshot of the volume with Guid '{Guid}' is made.");
                return;
            }

            saver.Save(snapshotPath, this);
        }

        protected override void UnloadData()
        {
            UnpinChunks();
            _chunks = new byte[0][];
        }

        private void TakeVoxels(VolumeHeader header, IAcquisitionInfoSource acquisitionInfoSource, byte[][] chunks)
        {
            UnpinChunks();
            _header = header;
            _chunks = chunks;
            SetAcquisitionInfoSource(acquisitionInfoSource);
            IsLoaded = true;
            OnPropertyChanged(nameof(Header));
            OnPropertyChanged(nameof(ChunkCount));
        }

        /// <summary>Takes the adjustments stored for a stored volume, once, before they are read or set.</summary>
        private void ReadStoredAdjustments()
        {
            if (_adjustmentsRead || Id <= 0)
            {
                return;
            }

            _adjustmentsRead = true;
            var stored = MediaModelMetadata.TryLoadVolumeAdjustments(NamespaceRepository, Guid);
            _panoramaCurve = _panoramaCurve ?? stored?.PanoramaCurve?.ToRegion();
            _patientPoseRelativeToDevice = _patientPoseRelativeToDevice ?? stored?.PatientPoseRelativeToDevice?.ToPose();
            _grayscaleAdjustment = _grayscaleAdjustment ?? stored?.GrayscaleAdjustment?.ToAdjustment();
        }

        private void StoreAdjustmentsIfChanged()
        {
            if (!_adjustmentsChanged || Id <= 0 || !IsAllowedToUpdateData)
            {
                return;
            }

            MediaModelMetadata.StoreVolumeAdjustments(NamespaceRepository, Guid, VolumeAdjustmentMetadata.From(_panoramaCurve, _patientPoseRelativeToDevice, _grayscaleAdjustment));
            _adjustmentsChanged = false;
        }

        private void PinChunks()
        {
            if (_pinnedChunks.Length == _chunks.Length)
            {
                return;
            }

            UnpinChunks();
            _pinnedChunks = _chunks.Select(chunk => GCHandle.Alloc(chunk, GCHandleType.Pinned)).ToArray();
        }

        private void UnpinChunks()
        {
            foreach (var handle in _pinnedChunks.Where(handle => handle.IsAllocated))
            {
                handle.Free();
            }

            _pinnedChunks = new GCHandle[0];
        }

        /// <summary>The acquisition data of a source without its raw data (which carry the patient's data).</summary>
        private sealed class AnonymousAcquisitionInfoSource : IAcquisitionInfoSource
        {
            private readonly IAcquisitionInfoSource _source;

            public AnonymousAcquisitionInfoSource(IAcquisitionInfoSource source)
            {
                _source = source;
            }

            public object RawAcquisitionInfo => null;

            public IAcquisitionInfo AcquisitionInfo => _source.AcquisitionInfo;

            public OwsRasterImage UnfilteredImage => _source.UnfilteredImage;
        }
    }
}
