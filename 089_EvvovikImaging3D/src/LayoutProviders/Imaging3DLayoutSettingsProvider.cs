/*
 * Carries settings across a change of 3D media frame layout: StoreSettings reads them from the
 * outgoing frames and TakeOverStoredSettings applies them to the incoming ones, so the two are
 * meant to be called in that order. Brightness/contrast (BCG) filter settings go through the
 * injected synchronizer, which holds them between the two calls. The focus point is kept in this
 * object, together with a flag telling whether it is valid. Frames are picked by projection type:
 * Thin frames, a Thick panorama frame, or the first Thick thick-slice model.
 */
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Imaging3D.LayoutProviders
{
    internal class Imaging3DLayoutSettingsProvider
    {
        private readonly IWorkspaceBCGFilterSynchronizer _bcgFilterSynchronizer;
        /// <summary>
        /// Position of the first old frame's focus point; only meaningful while _focusPointSaved is
        /// true.
        /// </summary>
        private Point3D _focusPoint;
        /// <summary>
        /// Set by StoreSettings for a non-empty list and cleared by every TakeOverStoredSettings,
        /// so a saved point is applied at most once.
        /// </summary>
        private bool _focusPointSaved;

        public Imaging3DLayoutSettingsProvider(IWorkspaceBCGFilterSynchronizer bcgFilterSynchronizer)
        {
            _bcgFilterSynchronizer = bcgFilterSynchronizer;
            _focusPointSaved = false;
        }

        public void StoreSettings(IList<IMediaFrameVolProjection> oldMediaFrameModels)
        {
            // An empty list saves no point, and a point saved earlier but not yet taken over stays
            // in place.
            if (oldMediaFrameModels.Any())
            {
                _focusPoint = oldMediaFrameModels.First().FocusPoint.Position;
                _focusPointSaved = true;
            }

            // Only the first Thin frame is stored; any later Thin frames are ignored.
            IMediaFrameVolProjection coronarMediaFrameModel =
                oldMediaFrameModels.FirstOrDefault(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thin);
            if (coronarMediaFrameModel != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(coronarMediaFrameModel);
            }

            List<IMediaFrameVolProjection> otherProjections = oldMediaFrameModels
                .Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thick).ToList();
            IMediaFrameVolProjection panoramaMediaFrame = otherProjections.FirstOrDefault(mediaFrame => mediaFrame.GetMFType() == MFTypes.Panorama);
            if (panoramaMediaFrame != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(panoramaMediaFrame);
                // Returning here means a thick-slice model is never stored when a panorama frame
                // exists.
                return;
            }

            IMediaFrameVolThickSliceModel volThickSliceModel = otherProjections
                .OfType<IMediaFrameVolThickSliceModel>()
                .FirstOrDefault();
            if (volThickSliceModel != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(volThickSliceModel);
            }
        }

        public void TakeOverStoredSettings(IList<IMediaFrameVolProjection> newMediaFrameModels)
        {
            List<IMediaFrameVolProjection> anyOtherProjections = newMediaFrameModels
                .Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thin).ToList();
            List<IMediaFrameVolProjection> otherProjections = newMediaFrameModels
                .Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thick).ToList();
            IMediaFrameVolProjection panoramaMediaFrame = otherProjections.FirstOrDefault(mediaFrame => mediaFrame.GetMFType() == MFTypes.Panorama);
            IMediaFrameVolThickSliceModel volThickSliceModel = otherProjections
                .OfType<IMediaFrameVolThickSliceModel>()
                .FirstOrDefault();

            // Every Thin frame receives loaded settings, not just the first one.
            foreach (IMediaFrameVolProjection anyOtherProjection in anyOtherProjections)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(anyOtherProjection);
            }

            // The thick-slice model is loaded before the panorama; both are loaded when both are
            // present.
            if (volThickSliceModel != null)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(volThickSliceModel);
            }

            if (panoramaMediaFrame != null)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(panoramaMediaFrame);
            }

            if (_focusPointSaved)
            {
                // Every new frame is moved to the single saved point, whatever its projection
                // type.
                newMediaFrameModels.ForEach(mf => mf.SetPosition(_focusPoint));
            }

            // The flag is cleared even when no point was applied, so a second call without
            // StoreSettings leaves positions unchanged.
            _focusPointSaved = false;
        }
    }
}
