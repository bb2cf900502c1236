using System;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Api.Common.V2.MediaFrame.Splines;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    /// <summary>
    /// Creates the snapshot of a frame that shows a medium for one of its findings: the frame the application would
    /// open on the medium for the snapshot's projection (its size, panning, contrast, brightness and gamma), centred on
    /// the finding's position where the snapshot has a slice.
    /// </summary>
    internal class MediaFrameForFindingFactory : IMediaFrameForFindingFactory
    {
        /// <summary>
        /// Every snapshot made here uses this resolution rather than a frame's own.
        /// </summary>
        private const double NativeResolution = 1.0;

        private readonly IMediaManager _mediaManager;
        private readonly IMediaFrameFactory _mediaFrameFactory;

        public MediaFrameForFindingFactory(IMediaManager mediaManager, IMediaFrameFactory mediaFrameFactory)
        {
            _mediaManager = mediaManager ?? throw new ArgumentNullException(nameof(mediaManager));
            _mediaFrameFactory = mediaFrameFactory ?? throw new ArgumentNullException(nameof(mediaFrameFactory));
        }

        public bool CanCreateMediaFrameSnapshot(Guid media, Type mediaFrameSnapshotType)
        {
            // For an unknown snapshot type the result is false, and the media is never looked up.
            var projectionType = TryGetProjectionType(mediaFrameSnapshotType);
            var mediaModel = projectionType == null ? null : _mediaManager.GetMediaModel<IMediaBaseModel>(media);
            return mediaModel != null && _mediaFrameFactory.CanCreateNewAndSetMedia(mediaModel, projectionType.Value);
        }

        public MediaFrameSnapshot CreateMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            // The first projection the medium can be shown in: a raster image, else the volume's views.
            if (CanCreateMediaFrameSnapshot(media, typeof(RasterImageMediaFrameSnapshot))) return CreateRasterImageMediaFrameSnapshot(media, finding);
            // Thick and curved slices are never picked here, only through their own methods.
            if (CanCreateMediaFrameSnapshot(media, typeof(VolSliceMediaFrameSnapshot))) return CreateVolSliceMediaFrameSnapShot(media, finding);
            if (CanCreateMediaFrameSnapshot(media, typeof(Vol3DMediaFrameSnapshot))) return CreateVol3DMediaFrameSnapshot(media, finding);
            if (CanCreateMediaFrameSnapshot(media, typeof(PanoramaMediaFrameSnapshot))) return CreatePanoramaMediaFrameSnapshot(media, finding);
            throw new NotSupportedException($"No frame can be created for the media {media}.");
        }

        public RasterImageMediaFrameSnapshot CreateRasterImageMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            return Create(media, VolumeProjectionType.Planar, (frame, size, descriptor) =>
                new RasterImageMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution));
        }

        public PanoramaMediaFrameSnapshot CreatePanoramaMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            return Create(media, VolumeProjectionType.Panorama, (frame, size, descriptor) =>
                new PanoramaMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution));
        }

        public Vol3DMediaFrameSnapshot CreateVol3DMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            return Create(media, VolumeProjectionType.Volume3D, (frame, size, descriptor) =>
                new Vol3DMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution, 1.0, new Rotation(0, 0, 0)));
        }

        /// <summary>
        /// An axial slice through the finding's position (the volume's origin when the finding has none).
        /// </summary>
        public VolSliceMediaFrameSnapshot CreateVolSliceMediaFrameSnapShot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            // Both a null finding and a finding without Position fall back to (0, 0, 0).
            var center = finding?.Position ?? new Point3D();
            return Create(media, VolumeProjectionType.Slice, (frame, size, descriptor) =>
                new VolSliceMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution,
                                               new Slice(new Vector3D(1, 0, 0), new Vector3D(0, 1, 0), center), SliceOrientationForVolSliceMediaFrame.Axial));
        }

        public ThickSliceMediaFrameSnapshot CreateThickSliceMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            // Always coronal at 0, whatever the finding.
            return Create(media, VolumeProjectionType.SliceThick, (frame, size, descriptor) =>
                new ThickSliceMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution,
                                                 SliceOrientationForThickSliceMediaFrame.Coronal, 0));
        }

        /// <summary>
        /// A curved slice at the finding's position along the curve (the curve's start when the finding has none).
        /// </summary>
        public CurvedSliceMediaFrameSnapshot CreateCurvedSliceMediaFrameSnapshot(Guid media, Evvovik.Api.Common.V2.Finding.Finding finding)
        {
            var position = finding?.Position ?? new Point3D();
            return Create(media, VolumeProjectionType.SliceCurved, (frame, size, descriptor) =>
                new CurvedSliceMediaFrameSnapshot(Guid.Empty, size, frame.Panning, frame.Contrast, frame.Brightness, frame.Gamma, media, descriptor, NativeResolution,
                                                  SliceOrientationForCurvedSliceMediaFrame.Coronal, new SplinePosition(position.X, position.Y, position.Z)));
        }

        private T Create<T>(Guid media, VolumeProjectionType projectionType, Func<IMediaFrameModel, Size, Evvovik.Api.Common.V2.Media.IMediaDescriptorSummary, T> createSnapshot)
        {
            var mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(media);
            // Checked again because the public Create methods can be called without asking
            // CanCreateMediaFrameSnapshot first.
            if (mediaModel == null || !_mediaFrameFactory.CanCreateNewAndSetMedia(mediaModel, projectionType))
            {
                throw new NotSupportedException($"No {projectionType} frame can be created for the media {media}.");
            }

            // Each call creates a new frame on the media; the snapshot's size is that frame's
            // width and height.
            var frame = _mediaFrameFactory.CreateNewAndSetMedia(mediaModel, projectionType);
            return createSnapshot(frame, new Size(frame.Width, frame.Height), new Internal.Media.MediaDescriptorSummary(mediaModel.MediaDescriptor));
        }

        /// <summary>
        /// Must match the snapshot types built above; a type missing here is reported as not
        /// creatable.
        /// </summary>
        private static VolumeProjectionType? TryGetProjectionType(Type snapshotType)
        {
            if (snapshotType == typeof(RasterImageMediaFrameSnapshot)) return VolumeProjectionType.Planar;
            if (snapshotType == typeof(PanoramaMediaFrameSnapshot)) return VolumeProjectionType.Panorama;
            if (snapshotType == typeof(CurvedSliceMediaFrameSnapshot)) return VolumeProjectionType.SliceCurved;
            if (snapshotType == typeof(ThickSliceMediaFrameSnapshot)) return VolumeProjectionType.SliceThick;
            if (snapshotType == typeof(VolSliceMediaFrameSnapshot)) return VolumeProjectionType.Slice;
            if (snapshotType == typeof(Vol3DMediaFrameSnapshot)) return VolumeProjectionType.Volume3D;
            return null;
        }
    }
}
