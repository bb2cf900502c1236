using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.MediaFrame
{
    /// <summary>
    /// A frame showing the panorama of a volume: the slab along the volume's panorama curve,
    /// unrolled. The volume's curve is the frame's default region; when the volume gets a new
    /// curve (or the frame a new volume) <see cref="OnDefaultPanoramaRegionChanged"/> takes it over
    /// and moves the focus point onto the new slab.
    /// </summary>
    public class MediaFrameVolPanoramaModel : MediaFrameVolProjectionBase<SplineRoiFocusPoint>, IMediaFrameVolPanoramaModel, IMediaFrameSplineRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint
    {
        private PanoramaRegion _defaultPanoramaRegion;
        private PanoramaRegion _panoramaRegion;
        private bool _fitExtentToVolume = true;

        public MediaFrameVolPanoramaModel(MediaFrameBaseDIArgs diArgs)
            : base(diArgs, new SplineRoiFocusPoint())
        {
        }

        public override VolumeProjectionType ProjectionType => VolumeProjectionType.Panorama;

        /// <summary>
        /// Raised after filters were added to or removed from the frame's chain, with the filters
        /// the chain holds now.
        /// </summary>
        public event EventHandler<List<IOwsViewFilter>> FilterAddedOrRemoved;

        ISplineRoiFocusPoint IMediaFrameModelSplineRoiFocusPoint.FocusPoint
        {
            get { return FocusPoint; }
            set { FocusPoint = value as SplineRoiFocusPoint ?? throw new ArgumentException("A panorama frame takes a " + nameof(SplineRoiFocusPoint) + ".", nameof(value)); }
        }

        /// <summary>
        /// Moves the focus point to <paramref name="roiPosition"/> (slab coordinates; kept in the
        /// slab) and focuses the frame there.
        /// </summary>
        public void SetSplineRoiPosition(Point3D roiPosition)
        {
            FocusPoint = (SplineRoiFocusPoint)FocusPoint.ChangeRoiPosition(roiPosition);
            SetDisplayFocus(new SimpleRay3D(FocusPoint.Position, DisplayFocus.Direction));
        }

        /// <summary>The region of the volume's panorama curve; null before a volume with a panorama curve is shown.</summary>
        public PanoramaRegion DefaultPanoramaRegion => _defaultPanoramaRegion;

        /// <summary>The region the frame shows; null before a volume with a panorama curve is shown.</summary>
        public PanoramaRegion PanoramaRegion
        {
            get { return _panoramaRegion; }
            protected set
            {
                if (CompareSetRaiseProperty(ref _panoramaRegion, value))
                    RaiseViewChanged();
            }
        }

        public bool FitExtentToVolume
        {
            get { return _fitExtentToVolume; }
            set
            {
                if (CompareSetRaiseProperty(ref _fitExtentToVolume, value))
                    RaiseViewChanged();
            }
        }

        /// <summary>
        /// The unrolled slab: the curve's length by the region's height (cut to the volume's height
        /// when <see cref="FitExtentToVolume"/> is set).
        /// </summary>
        public override Size ContentSize
        {
            get
            {
                var roi = FocusPoint.Roi;
                if (roi == null)
                    return new Size(0, 0);

                var height = roi.Height;
                if (FitExtentToVolume && Volume != null && !Volume.Extent.IsEmpty)
                    height = Math.Min(height, Volume.Extent.SizeZ);

                return new Size(roi.Spline.Length, height);
            }
        }

        protected override void OnFiltersChanged()
        {
            base.OnFiltersChanged();
            FilterAddedOrRemoved?.Invoke(this, Filters.Select(element => element.Filter).ToList());
        }

        protected override void OnVolumeChanged(IVolumeModel oldVolume, IVolumeModel newVolume)
        {
            ApplyDefaultPanoramaRegion(newVolume.PanoramaCurve);
        }

        protected override void OnVolumePropertyChanged(string propertyName)
        {
            if (propertyName == nameof(IVolumeModel.PanoramaCurve))
                ApplyDefaultPanoramaRegion(Volume.PanoramaCurve);
        }

        /// <summary>
        /// Takes over the volume's new panorama curve: the frame shows it, and the focus point moves
        /// onto its slab, placed by the inverse of the volume's patient pose.
        /// </summary>
        protected virtual void OnDefaultPanoramaRegionChanged(PanoramaRegion oldValue, PanoramaRegion newValue)
        {
            PanoramaRegion = newValue;
            FocusPoint = FocusPoint.ChangeRegionOfInterest(newValue, Volume?.PatientPoseRelativeToDevice.Inverse());
        }

        private void ApplyDefaultPanoramaRegion(PanoramaRegion region)
        {
            if (region == null || ReferenceEquals(region, _defaultPanoramaRegion))
                return;

            var oldRegion = _defaultPanoramaRegion;
            _defaultPanoramaRegion = region;
            OnDefaultPanoramaRegionChanged(oldRegion, region);
            RaisePropertyChanged(nameof(DefaultPanoramaRegion));
        }
    }
}
