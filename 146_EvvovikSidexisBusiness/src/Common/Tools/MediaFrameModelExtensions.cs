using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;

using Evvovik.Sidexis.Business.Common.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.Tools
{
    public static class MediaFrameModelExtensions
    {
        /// <summary>
        /// Map a media frame model's concrete model type to its corresponding projection type.
        /// </summary>
        public static ProjectionType ToProjectionType(this IMediaFrameModel mediaFrameModel)
        {
            // Any model type not listed below stays Unknown. The checks use "is", so a subclass
            // maps like its base type, and the first matching branch wins.
            var projectionType = ProjectionType.Unknown;

            // The panorama inspector and the flat and curved slices map to Thin. The volume
            // panorama and the thick slice map to Thick.
            if (mediaFrameModel is MediaFramePanoramaInspectorModel)
            {
                projectionType = ProjectionType.Thin;
            }
            else if (mediaFrameModel is MediaFrameVolPanoramaModel)
            {
                projectionType = ProjectionType.Thick;
            }
            else if (mediaFrameModel is MediaFrameVolSliceModel)
            {
                projectionType = ProjectionType.Thin;
            }
            else if (mediaFrameModel is MediaFrameVolThickSliceModel)
            {
                projectionType = ProjectionType.Thick;
            }
            else if (mediaFrameModel is MediaFrameVolSliceCurvedModel)
            {
                projectionType = ProjectionType.Thin;
            }

            return projectionType;
        }

        /// <summary>
        /// Initializes the visibility of the position guide annotations of the media frames depending on whether the focus point is enabled.
        /// </summary>
        public static void InitializePositionGuides(this IEnumerable<IMediaFrameModel> mediaFrames, bool isFocusPointEnabled)
        {
            // Every relevant annotation in every frame gets the same hidden flag: hidden when the
            // focus point is off, shown when it is on.
            mediaFrames.SelectMany(i => i.Annotations.Where(IsPositionGuideRelevantAnnotation)).ForEach(i => i.IsHidden = !isFocusPointEnabled);
        }

        /// <summary>
        /// Determines whether the position guides are visible, based on the first position guide annotation found in our media frames list.
        /// </summary>
        /// <param name="mediaFrames">The media frames to check.</param>
        public static bool ArePositionGuidesActivated(this IList<IMediaFrameVolProjection> mediaFrames)
        {
            foreach (var mediaFrame in mediaFrames)
            {
                foreach (var annotation in mediaFrame.Annotations)
                {
                    // Only the first matching annotation decides the result, so this assumes all
                    // guide annotations share one hidden state, which InitializePositionGuides
                    // sets. FocusPoint, orientation and free-hand annotations are not consulted
                    // here.
                    if (annotation is RectangleAnnotationModel || annotation is ScaleAnnotationModel || annotation is PanoramaCurveAnnotationModel)
                    {
                        return !annotation.IsHidden;
                    }
                }
            }

            // With no frames, or no Rectangle, Scale or PanoramaCurve annotation in any frame, the
            // guides count as visible.
            return true;
        }

        /// <summary>
        /// Verifies if the given annotation is a position guide relevant annotation or not.
        /// </summary>
        private static bool IsPositionGuideRelevantAnnotation(object annotation)
        {
            return annotation is FocusPointAnnotationModel ||
                   annotation is OrientationIndicator3DAnnotationModel ||
                   annotation is OrientationSelector3DAnnotationModel ||
                   annotation is FreeHandAnnotationModel ||
                   annotation is ScaleAnnotationModel ||
                   annotation is PanoramaCurveAnnotationModel ||
                   annotation is RectangleAnnotationModel;
        }
    }
}
