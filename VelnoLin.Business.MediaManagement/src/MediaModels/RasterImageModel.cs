using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Media;
using VelnoLin.Business.MediaManagement.MediaModels;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Data.FindingManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.Extensions.Rendering;

namespace VelnoLin.Business.MediaManagement.MediaBase
{
    /// <summary>
    /// A 2D raster image medium: the stored pixels with their header, shown turned by
    /// <see cref="Rotation"/> and mirrored by <see cref="Mirroring"/> (both kept as external metadata of
    /// the medium). New pixels are stored as a DICOM single frame.
    /// </summary>
    public class RasterImageModel : MediaBaseModel, IRasterImageModelInternal
    {
        private IOwsRasterImage _rasterImage;
        private RasterImageMetadata _displayState;
        private bool _displayStateChanged;

        public RasterImageModel(IOwsContainer container, ILocker locker, ILoggerService loggerService, ILoaderSaverLocator loaderSaverLocator,
            IOrderManager orderManagementFacade, IMediaBaseDescriptorFactoryInternal mediaBaseDescriptorFactoryInternal, INamespaceRepository namespaceRepository,
            IRenderService renderService, IFindingDataService findingDataService)
            : base(container, locker, loggerService, loaderSaverLocator, orderManagementFacade, mediaBaseDescriptorFactoryInternal, namespaceRepository, renderService, findingDataService)
        {
        }

        public override string DefaultFileType => "DICOM.SingleFrame";

        /// <summary>
        /// Snapshots use the same single-frame DICOM type as new pixels.
        /// </summary>
        protected override string SnapshotFileType => "DICOM.SingleFrame";

        public IOwsRasterImage DefaultRasterImage => _rasterImage;

        /// <summary>The clockwise turn (degrees) the image is shown with.</summary>
        public double Rotation
        {
            get => DisplayState.Rotation;
            set
            {
                // Equals, not ==, so setting NaN again counts as the same value.
                if (DisplayState.Rotation.Equals(value))
                {
                    return;
                }

                DisplayState.Rotation = value;
                _displayStateChanged = true;
                OnPropertyChanged();
            }
        }

        public AxisAligned2DMirroring Mirroring
        {
            get => DisplayState.Mirroring;
            set
            {
                if (DisplayState.Mirroring == value)
                {
                    return;
                }

                DisplayState.Mirroring = value;
                _displayStateChanged = true;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The pixel bytes alone; 0 while no pixels are held.
        /// </summary>
        public override ulong CalculatedMemorySize => _rasterImage == null ? 0 : (ulong)_rasterImage.PixelData.LongLength;

        private RasterImageMetadata DisplayState
        {
            get
            {
                if (_displayState == null)
                {
                    _displayState = (Id > 0 ? MediaModelMetadata.TryLoadRasterImageMetadata(NamespaceRepository, Guid) : null) ?? new RasterImageMetadata();
                }

                return _displayState;
            }
        }

        public void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource)
        {
            Import(pixelData, header, acquisitionInfoSource, false, false);
        }

        /// <summary>
        /// Takes imported pixels; as an import of a file the medium takes the hash of the pixels. Dropping
        /// the display version removes the raster images below this one (made from its pixels), so they
        /// are made again from the imported ones.
        /// </summary>
        public void Import(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource, bool isImport = false, bool deleteDisplayPixelDataOptionalChild = false)
        {
            // The pixels are taken first, so the hash and the removal below follow the new image.
            TakePixels(pixelData, header, acquisitionInfoSource);
            if (isImport)
            {
                ImportHash = MediaModelMetadata.ComputeHash(pixelData);
            }

            if (deleteDisplayPixelDataOptionalChild)
            {
                // Copied to a list because removing a child changes ChildNodes while it is walked.
                foreach (var displayVersion in ChildNodes.OfType<IRasterImageModel>().ToList())
                {
                    RemoveChildNode(displayVersion);
                    // Only a stored child gets a deletion tag; an unsaved one is just dropped from
                    // the tree.
                    if (displayVersion.Id > 0)
                    {
                        // The id is copied so the call made inside RunSynchronously uses this
                        // child's id.
                        var key = displayVersion.Id;
                        MediaBaseRecords.RunSynchronously(token => MediaBaseDataService.AddDeletionTagAsync(key, token));
                    }
                }
            }

            // Marked changed even when the pixels are the same as before.
            MarkDataChanged();
        }

        /// <summary>The pixels mirrored and then turned as they are shown.</summary>
        public IOwsRasterImage MirrorAndRotate()
        {
            Load();
            var image = _rasterImage ?? throw new InvalidOperationException($"The raster image with Guid '{Guid}' has no pixels.");
            // Mirroring comes before the turn as the image is shown; for a 90° turn the other
            // order gives a different image.
            if (Mirroring != AxisAligned2DMirroring.None)
            {
                image = image.Mirror(Mirroring);
            }

            // Only exactly 0 skips the turn; 360 still rotates.
            return Rotation.Equals(0d) ? image : image.Rotate(Rotation);
        }

        /// <summary>Takes stored pixels read by a loader.</summary>
        public void Load(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource)
        {
            TakePixels(pixelData, header, acquisitionInfoSource);
            // Pixels read from the store match it, so they are not dirty.
            IsDataDirty = false;
        }

        public IRasterImageSource GetDefaultSourceInstance()
        {
            Load();
            // The source holds the image of this moment; later new pixels replace the field, not
            // the source's image.
            return new RasterImageSource(_rasterImage);
        }

        /// <summary>Stores the record and the display state (rotation, mirroring) when it changed.</summary>
        public override void Update()
        {
            base.Update();
            StoreDisplayStateIfChanged();
        }

        internal override void SaveDataAndRecord()
        {
            base.SaveDataAndRecord();
            StoreDisplayStateIfChanged();
        }

        protected override ulong EstimateDataSize()
        {
            if (_rasterImage != null)
            {
                return CalculatedMemorySize;
            }

            // Without pixels in memory the file size is the estimate; a negative size counts as 0.
            return string.IsNullOrEmpty(FilePath) ? 0 : (ulong)Math.Max(0, ChunkService.GetSize(FilePath));
        }

        /// <summary>The image as shown, scaled down to the preview size.</summary>
        protected override BitmapSource CreatePreviewImage()
        {
            // No pixels and nothing to read them from (no file, or outsourced) gives no preview.
            if (_rasterImage == null && (string.IsNullOrEmpty(FilePath) || IsOutsourced))
            {
                return null;
            }

            BitmapSource image = MirrorAndRotate().ToOwsBitmapSource();
            // Never enlarged. E.g. a preview size of 256 and a 1024 × 512 image give 0.25, so 256
            // × 128.
            var scale = Math.Min(1d, (double)PreviewSize / Math.Max(image.PixelWidth, image.PixelHeight));
            if (scale < 1d)
            {
                image = new TransformedBitmap(image, new ScaleTransform(scale, scale));
            }

            // Frozen so any thread may show it.
            image.Freeze();
            return image;
        }

        protected override void UnloadData()
        {
            // The display state is kept; only the pixels are dropped.
            _rasterImage = null;
        }

        private void TakePixels(byte[] pixelData, RasterImageHeader header, IAcquisitionInfoSource acquisitionInfoSource)
        {
            _rasterImage = new OwsRasterImage(header, pixelData);
            SetAcquisitionInfoSource(acquisitionInfoSource);
            // The taken pixels count as loaded.
            IsLoaded = true;
            OnPropertyChanged(nameof(DefaultRasterImage));
        }

        private void StoreDisplayStateIfChanged()
        {
            // When skipped, the flag stays set, so a later Update or save still stores the change.
            if (!_displayStateChanged || Id <= 0 || !IsAllowedToUpdateData)
            {
                return;
            }

            MediaModelMetadata.StoreRasterImageMetadata(NamespaceRepository, Guid, DisplayState);
            _displayStateChanged = false;
        }

        /// <summary>The stored pixels of the image as its source.</summary>
        private sealed class RasterImageSource : IRasterImageSource
        {
            public RasterImageSource(IOwsRasterImage rasterImage)
            {
                RasterImage = rasterImage;
            }

            public IOwsRasterImage RasterImage { get; }
        }
    }
}
