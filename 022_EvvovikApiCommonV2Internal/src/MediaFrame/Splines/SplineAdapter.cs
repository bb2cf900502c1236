/*
 * Exposes a volume's panorama spline to the API. Both public methods start from the panorama
 * region. GetSplines describes that region as one Spline with thickness, height and curve length.
 * GetSplinePosition moves a spline focus point to a world-space point and reads back its region
 * coordinates. When no region is found, GetSplines returns an empty result and GetSplinePosition
 * throws.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.MediaFrame.Base;
using VelnoLin.Tools.Domain.Core;
using Evvovik.Api.Common.V2.MediaFrame.Splines;
using ApiSplines = Evvovik.Api.Common.V2.MediaFrame.Splines;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame.Splines
{
    public class SplineAdapter : ISplineAdapter
    {
        private readonly IMediaManager _mediaManager;

        public SplineAdapter(IMediaManager mediaManager)
        {
            _mediaManager = mediaManager;
        }

        /// <summary>
        /// Gets all <see cref="ApiSplines.Spline"/>s to acquire the given <paramref name="media"/>
        /// </summary>
        public SplinesForMedia GetSplines(Guid media)
        {
            var panoramaRegion = TryGetPanoramaRegion(media);
            if (panoramaRegion == null)
            {
                // A missing region gives an empty result here rather than an error, unlike
                // GetSplinePosition.
                return new SplinesForMedia(new ApiSplines.Spline[0]);
            }

            // The length is taken from the spline of the derived spline-defined region, not from
            // the panorama region directly.
            var splineDefinedRoi = SplineRoiFocusPoint.ToSplineDefinedRoi(panoramaRegion);
            var splines = new[]
            {
                new ApiSplines.Spline(
                    panoramaRegion.Thickness, 
                    panoramaRegion.Height, 
                    splineDefinedRoi.Spline.Length)
            };
            return new SplinesForMedia(splines);
        }

        /// <summary>
        /// Gets the <see cref="SplinePosition"/> in <see cref="ApiSplines.Spline"/> coordinates for the given
        /// <see cref="Point3D"/> position (world coordinates). If the media is not transformed into a spline,
        /// an <see cref="ArgumentException"/> is thrown.
        /// </summary>
        public SplinePosition GetSplinePosition(Guid media, Point3D positionInVolume)
        {
            var panoramaRegion = TryGetPanoramaRegion(media);
            if (panoramaRegion == null)
            {
                throw new ArgumentException("The media does not have a spline");
            }

            OwsFocusPoint splineFocusPoint = new SplineRoiFocusPoint(SplineRoiFocusPoint.ToSplineDefinedRoi(panoramaRegion));
            // The focus point is moved to the world position, and its region position then
            // supplies the result's X, Y and Z.
            IOwsFocusPoint roiFocusPoint = splineFocusPoint.ChangePosition(positionInVolume);

            var newPosition = roiFocusPoint.RoiPosition;
            return new SplinePosition(newPosition.X, newPosition.Y, newPosition.Z);
        }

        private PanoramaRegion TryGetPanoramaRegion(Guid media)
        {
            var volume = _mediaManager.GetMediaModel<IVolumeModel>(media);
            // The result is null when the manager returns no volume or when the volume has no
            // panorama curve; both callers treat null as meaning no spline.
            return volume?.PanoramaCurve;
        }
    }
}
