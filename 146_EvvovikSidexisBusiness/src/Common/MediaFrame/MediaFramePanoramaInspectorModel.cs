/*
 * Keeps the panorama inspector frame's focus point in step with the volume's panorama curve. Both
 * override hooks build a PanoramaRegion from the curve's up vector, height, spline and spline ROI
 * offset, then replace FocusPoint with the result of ChangeRegionOfInterest. A volume change also
 * passes the new volume's patient pose, while a region change passes null. The frame starts with
 * no view filters.
 */
using VelnoLin.Business.MediaManagement.Contracts.Annotations.AnnotationHostModel;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Tools.Extensions.Mixins;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.TypeMapping.NestedProperty;
using VelnoLin.Web.Annotations;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    using VelnoLin.Fundamentals.Logging.Contracts;
    using VelnoLin.Tools;
    using VelnoLin.Tools.TypeMapping.NestedProperty.PropertyMapping;
    using VelnoLin.Tools.Types;

    using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

    /// <summary>
    /// Provides a model for an panorama curve UI element.
    /// </summary>
    [MediaFrameDtoTypeKey("MediaFramePanoramaInspectorModel")]
    public class MediaFramePanoramaInspectorModel : MediaFrameVolPanoramaModel, IMediaFramePanoramaInspectorModel
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            // Registers this type with MetaDataMapper under its full type name; the attribute
            // marks the method for mapper initialization, so this class never calls it directly.
            MetaDataMapper.DefineMap<MediaFramePanoramaInspectorModel>(1, "Evvovik.Sidexis.Business.Common.MediaFrame.MediaFramePanoramaInspectorModel", false);
        }

        /// <inheritdoc cref="IFilterHost.GetDefaultFilterChain" />
        public override IEnumerable<IOwsViewFilter> GetDefaultFilterChain()
        {
            // A fresh empty list on each call means the frame has no default view filters.
            return new List<IOwsViewFilter>();
        }

        /// <inheritdoc cref="MediaFrameVolPanoramaModel.OnPanoramaRegionChanged" />
        protected override void OnPanoramaRegionChanged()
        {
            // Reads the curve from the current Volume, so this override depends on Volume already
            // being set.
            var region = new PanoramaRegion(this.Volume.PanoramaCurve.Up, 0, this.Volume.PanoramaCurve.Height, this.Volume.PanoramaCurve.Spline, this.Volume.PanoramaCurve.SplineRoiOffset);
            // Passes null for the pose, unlike OnVolumeChanged. ChangeRegionOfInterest's result is
            // assigned back to FocusPoint.
            this.FocusPoint = this.FocusPoint.ChangeRegionOfInterest(region, null);

        }

        /// <inheritdoc cref="MediaFrameVolPanoramaModel.OnVolumeChanged" />
        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            // Builds the region from newVolume rather than this.Volume, so the focus point follows
            // the incoming volume's curve.
            var region = new PanoramaRegion(newVolume.PanoramaCurve.Up, 0, newVolume.PanoramaCurve.Height, newVolume.PanoramaCurve.Spline, newVolume.PanoramaCurve.SplineRoiOffset);
            this.FocusPoint = this.FocusPoint.ChangeRegionOfInterest(region, newVolume.PatientPoseRelativeToDevice);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaFramePanoramaInspectorModel" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="focusPoint">The focus point.</param>
        /// <param name="volume">The volume.</param>
        public MediaFramePanoramaInspectorModel([CanBeNull] string title, double width, double height, ISplineRoiFocusPoint focusPoint, IVolumeModel volume)
            : base(title, width, height, focusPoint, volume)
        {
            // Title may be null, as the CanBeNull attribute allows.
            this.Title = title;
        }
    }
}
