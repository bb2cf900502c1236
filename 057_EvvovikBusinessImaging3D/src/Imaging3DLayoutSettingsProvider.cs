/*
 * Carries view settings across a 3D layout switch: StoreSettings is called with the frames being
 * replaced and TakeOverStoredSettings with their successors. The first old frame's focus point is
 * kept in this object's fields, while BCG filter settings are handed to the workspace synchronizer
 * to store and later load. The saved focus point is applied at most once, so each take-over should
 * follow its own store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Tools;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DLayoutSettingsProvider
    {
        private readonly IWorkspaceBCGFilterSynchronizer _bcgFilterSynchronizer;
        private Point3D _focusPoint;
        private bool _focusPointSaved;

        public Imaging3DLayoutSettingsProvider(IWorkspaceBCGFilterSynchronizer bcgFilterSynchronizer)
        {
            _bcgFilterSynchronizer = bcgFilterSynchronizer;
            _focusPointSaved = false;
        }

        public void StoreSettings(
            Imaging3DLayoutModus newLayoutModus,
            IList<IMediaFrameModel> oldMediaFrameModels)
        {
            // An empty old list leaves any earlier saved focus point and flag unchanged.
            if (oldMediaFrameModels.Any())
            {
                _focusPoint = oldMediaFrameModels.First().FocusPoint.Position;
                _focusPointSaved = true;
            }
            // Only the first thin-projection frame has its settings stored.
            var volumeMediaFrame = oldMediaFrameModels.FirstOrDefault(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thin);
            if (volumeMediaFrame != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(volumeMediaFrame);
            }
            var allSliceFrames = oldMediaFrameModels.Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thick).ToList();
            var panoMediaFrame = allSliceFrames.FirstOrDefault(mediaFrame => mediaFrame.GetMFType() == MFTypes.Panorama);
            // A panorama frame takes precedence: once it is stored the method returns, so no thick
            // slice frame is stored.
            if (panoMediaFrame != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(panoMediaFrame);
                return;
            }
            var sliceMediaFrame = allSliceFrames.OfType<IMediaFrameVolThickSliceModel>().FirstOrDefault();
            if (sliceMediaFrame != null)
            {
                _bcgFilterSynchronizer.StoreSettingsOfMediaFrame(sliceMediaFrame);
            }
        }

        public void TakeOverStoredSettings(
            Imaging3DLayoutModus newLayoutModus,
            IList<IMediaFrameModel> newMediaFrameModels)
        {
            // Settings are loaded into every new thin frame, but only into the first panorama
            // frame and the first thick slice frame.
            var newVolumeMediaFrames = newMediaFrameModels.Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thin).ToList();
            var newSliceMediaFrames = newMediaFrameModels.Where(mediaFrame => mediaFrame.ToProjectionType() == ProjectionType.Thick).ToList();
            var panoMediaFrame = newSliceMediaFrames.FirstOrDefault(mediaFrame => mediaFrame.GetMFType() == MFTypes.Panorama);
            var sliceMediaFrame = newSliceMediaFrames.OfType<IMediaFrameVolThickSliceModel>().FirstOrDefault();

            foreach (var mediaFrame in newVolumeMediaFrames)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(mediaFrame);
            }
            if (panoMediaFrame != null)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(panoMediaFrame);
            }
            if (sliceMediaFrame != null)
            {
                _bcgFilterSynchronizer.LoadSettingsForMediaFrame(sliceMediaFrame);
            }

            if (_focusPointSaved)
            {
                newMediaFrameModels.ForEach(mf => mf.SetPosition(_focusPoint));
            }
            // The flag is cleared even when nothing was saved, so a stored point is never applied
            // to a second layout.
            _focusPointSaved = false;
        }
    }
}
