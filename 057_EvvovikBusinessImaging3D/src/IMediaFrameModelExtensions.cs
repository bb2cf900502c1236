/*
 * Maps media frame models to a thin or thick projection by their runtime type, and shows, hides or
 * checks a fixed set of annotation kinds used as position guides. InitializePositionGuides writes
 * the IsHidden flag on those annotations across all given frames. ArePositionGuidesActivated later
 * reads that flag back, but from only one annotation.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.MediaFrame;
using VelnoLin.Tools.Extensions;
using Evvovik.Sidexis.Business.Common.MediaFrame;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Unknown is the result for any frame model that matches none of the types tested below.
    /// </summary>
    internal enum ProjectionType
    {
        Unknown,
        Thin,
        Thick
    }

    /// <summary>
    /// Extensions to the <see cref="IMediaFrameModel"/>.
    /// </summary>
    internal static class IMediaFrameModelExtensions
    {
        /// <summary>
        /// Converts an inspector model to a projection type.
        /// </summary>
        public static ProjectionType ToProjectionType(this IMediaFrameModel mediaFrameModel)
        {
            // Stays Unknown for unmatched models, including a null receiver, since every "is" test
            // is false on null.
            var projectionType = ProjectionType.Unknown;

            // Tested before the volume types and returns Thin at once.
            if(mediaFrameModel is MediaFramePanoramaInspectorModel)
            {
                return ProjectionType.Thin;
            }

            // Volume panorama and thick-slice models give a thick projection.
            if ((mediaFrameModel is MediaFrameVolPanoramaModel) ||
                (mediaFrameModel is MediaFrameVolThickSliceModel))
            {
                projectionType = ProjectionType.Thick;
            }
            else if ((mediaFrameModel is MediaFrameVolSliceModel) ||
                     (mediaFrameModel is MediaFrameVolSliceCurvedModel))
            {
                // Flat and curved volume slices give a thin projection.
                projectionType = ProjectionType.Thin;
            }

            return projectionType;
        }

        /// <summary>
        /// Gets if the provided annotation is relevant for the position guide.
        /// </summary>
        private static bool IsPositionGuideRelevantAnnotation(IAnnotationModel annotation)
        {
            // Seven annotation kinds count as position guides; InitializePositionGuides leaves any
            // other annotation unchanged.
            return annotation is FocusPointAnnotationModel ||
                annotation is PanoramaCurveAnnotationModel ||
                annotation is ScaleAnnotationModel ||
                annotation is FreeHandAnnotationModel ||
                annotation is OrientationSelector3DAnnotationModel ||
                annotation is OrientationIndicator3DAnnotationModel || annotation is RectangleAnnotationModel;
        }

        /// <summary>
        /// Flattens the guide annotations of every frame and sets IsHidden to the inverse of
        /// isFocusPointEnabled, so passing true makes all of them visible.
        /// </summary>
        public static void InitializePositionGuides(this IEnumerable<IMediaFrameModel> mediaFrames, bool isFocusPointEnabled)
        {
            mediaFrames
                .SelectMany(i => i.Annotations.Where(IsPositionGuideRelevantAnnotation))
                .ForEach(i =>
                {
                    if (isFocusPointEnabled)
                    {
                        i.IsHidden = false;
                    }
                    else
                    {
                        i.IsHidden = true;
                    }
                });
        }


        /// <summary>
        /// Only rectangle, scale and panorama curve annotations are checked, unlike the seven kinds
        /// that InitializePositionGuides sets.
        /// </summary>
        public static bool ArePositionGuidesActivated(this IList<IMediaFrameModel> mediaFrames)
        {
            bool areVisible = false;
            foreach(IMediaFrameModel mediaFrame in mediaFrames)
            {
                foreach (var annotation in mediaFrame.Annotations)
                {
                    if(annotation is RectangleAnnotationModel || 
                        annotation is ScaleAnnotationModel || 
                         annotation is PanoramaCurveAnnotationModel)
                    {
                        if(annotation.IsHidden)
                        {
                            areVisible = false;
                        }
                        else
                        {
                            areVisible = true;
                        }
                        // The first match in frame and annotation order decides the result. A
                        // hidden scale in frame one returns false even if frame two has a visible
                        // rectangle.
                        return areVisible;
                    }
                }
            }
            // Reached only when no frame has a matching annotation, including an empty list.
            return areVisible;
        }
    }
}
