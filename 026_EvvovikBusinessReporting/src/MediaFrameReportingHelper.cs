/*
 * Extension helpers that prepare a media frame for a report: ShowCompleteRoi adapts the frame with
 * Fit and then Center, and RemoveOverlays removes colored line, focus point and 3D orientation
 * indicator annotations from the frame.
 */
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;

namespace Evvovik.Business.Reporting
{
    internal static class MediaFrameReportingHelper
    {
        public static void ShowCompleteRoi(this IMediaFrameModel mediaFrameModel, IUIDispatcherContext uiContext)
        {
            mediaFrameModel.Adapt(FrameAdaptMode.Fit);
            mediaFrameModel.Adapt(FrameAdaptMode.Center);
        }

        public static void RemoveOverlays(this IMediaFrameModel mediaFrameModel)
        {
            // ToList copies the matches first, so RemoveAnnotation does not change the Annotations
            // sequence while it is still being enumerated.
            mediaFrameModel.Annotations.Where(annotationModel => annotationModel is IColoredLineAnnotationModel
                                                                 || annotationModel is IFocusPointAnnotationModel
                                                                 || annotationModel is IOrientationIndicator3DAnnotationModel)
                           .ToList()
                           .ForEach(overlay => mediaFrameModel.RemoveAnnotation(overlay));
        }
    }
}
