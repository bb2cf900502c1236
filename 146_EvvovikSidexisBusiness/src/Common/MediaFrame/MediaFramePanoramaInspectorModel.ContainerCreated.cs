/*
 * A panorama media frame for the inspector view that applies no view filters by default and forces
 * the second PanoramaRegion constructor value to 0. A change of the default region and a change of
 * volume both rebuild a PanoramaRegion from the incoming values with that value replaced by 0. The
 * first case passes the new region to the base handler. The second applies it to the focus point's
 * region of interest, using the inverse of the volume's patient pose.
 */
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    [MediaFrameDtoTypeKey("MediaFramePanoramaInspectorModel")]
    public class MediaFramePanoramaInspectorModel : MediaFrameVolPanoramaModel, IMediaFramePanoramaInspectorModel
    {
        [MapperInitialization]
        private static void InitializeMapper()
        {
            // Registers version 1 of this type's metadata mapping under its full type name.
            MetaDataMapper.DefineMap<MediaFramePanoramaInspectorModel>(1, "Evvovik.Sidexis.Business.Common.MediaFrame.MediaFramePanoramaInspectorModel", false);
        }

        public MediaFramePanoramaInspectorModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs)
        {
            Title = "MediaFramePanoramaInspectorModel";
        }

        public override IEnumerable<IOwsViewFilter> GetDefaultFilterChain()
        {
            // Returns a new empty list on every call, so no filters apply by default.
            return new List<IOwsViewFilter>();
        }

        protected override void OnDefaultPanoramaRegionChanged(PanoramaRegion oldValue, PanoramaRegion newValue)
        {
            var newRegion = new PanoramaRegion(newValue.Up, 0, newValue.Height, newValue.Spline, newValue.SplineRoiOffset);
            base.OnDefaultPanoramaRegionChanged(oldValue, newRegion);
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            var newRegion = new PanoramaRegion(newVolume.PanoramaCurve.Up, 0, newVolume.PanoramaCurve.Height, newVolume.PanoramaCurve.Spline, newVolume.PanoramaCurve.SplineRoiOffset);
            FocusPoint = FocusPoint.ChangeRegionOfInterest(newRegion, newVolume.PatientPoseRelativeToDevice.Inverse());
        }
    }
}
