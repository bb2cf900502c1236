using System;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Api.Common.V2.MediaFrame;
using MediaFrameHelper = Evvovik.Api.Common.V2.Internal.MediaFrame.MediaFrameHelper;

namespace Evvovik.Api.Common.V2.Internal.Rendering
{
    /// <summary>
    /// Builds the application frame a snapshot describes, for rendering: a copy of the referenced
    /// frame while that frame is open, else a new frame on the snapshot's media root. The snapshot's
    /// contrast, brightness, gamma and panning are then set on it; the open frame is never changed.
    /// </summary>
    internal class MediaFrameSnapshotConverter
    {
        private readonly IMediaManager _mediaManager;
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly MediaFrameHelper _mediaFrameHelper;

        public MediaFrameSnapshotConverter(IMediaManager mediaManager, IMediaFrameFactory mediaFrameFactory, MediaFrameHelper mediaFrameHelper)
        {
            _mediaManager = mediaManager;
            _mediaFrameFactory = mediaFrameFactory;
            _mediaFrameHelper = mediaFrameHelper;
        }

        /// <summary>
        /// The size in pixels the snapshot's frame is rendered at.
        /// </summary>
        public static Size GetFrameSizeInPixels(MediaFrameSnapshot frame)
        {
            if (frame == null) throw new ArgumentNullException(nameof(frame));
            return frame.FrameSize;
        }

        public IMediaFrameModel ToOws(MediaFrameSnapshot snapshot)
        {
            if (snapshot == null) throw new ArgumentNullException(nameof(snapshot));

            // Guid.Empty means no referenced frame, so the lookup is skipped; a referenced frame
            // that is no longer open also leads to a new frame.
            var openFrame = snapshot.ReferencedFrame == Guid.Empty ? null : _mediaFrameHelper.GetOpenMediaFrameModel(snapshot.ReferencedFrame);
            // Working on a copy keeps the settings below off the open frame.
            var frame = openFrame != null
                ? _mediaFrameFactory.Copy(openFrame)
                : CreateFrame(snapshot);

            // These four values replace whatever the copy or the new frame carried.
            frame.Contrast = snapshot.Contrast;
            frame.Brightness = snapshot.Brightness;
            frame.Gamma = snapshot.Gamma;
            frame.Panning = snapshot.Panning;
            return frame;
        }

        private IMediaFrameModel CreateFrame(MediaFrameSnapshot snapshot)
        {
            var projectionType = GetProjectionType(snapshot);
            var media = _mediaManager.GetMediaModel<IMediaBaseModel>(snapshot.MediaRootGuid);
            // A missing media root and a projection the factory cannot create both end in
            // NotSupportedException.
            if (media == null || !_mediaFrameFactory.CanCreateNewAndSetMedia(media, projectionType))
            {
                throw new NotSupportedException($"No frame can be created for the media {snapshot.MediaRootGuid} of the {snapshot.GetType().Name}.");
            }

            return _mediaFrameFactory.CreateNewAndSetMedia(media, projectionType);
        }

        private static VolumeProjectionType GetProjectionType(MediaFrameSnapshot snapshot)
        {
            // Cases are tested in order, so a more derived snapshot type has to stay above its
            // base type.
            switch (snapshot)
            {
                case RasterImageMediaFrameSnapshot _:
                    return VolumeProjectionType.Planar;
                case PanoramaMediaFrameSnapshot _:
                    return VolumeProjectionType.Panorama;
                case CurvedSliceMediaFrameSnapshot _:
                    return VolumeProjectionType.SliceCurved;
                case ThickSliceMediaFrameSnapshot _:
                    return VolumeProjectionType.SliceThick;
                case VolSliceMediaFrameSnapshot _:
                    return VolumeProjectionType.Slice;
                case Vol3DMediaFrameSnapshot _:
                    return VolumeProjectionType.Volume3D;
                default:
                    // Any snapshot type not listed above fails here.
                    throw new NotSupportedException($"Frames of a {snapshot.GetType().Name} cannot be created.");
            }
        }
    }
}
