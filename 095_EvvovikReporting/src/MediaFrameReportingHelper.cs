using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using System.Linq;

namespace Evvovik.Reporting
{
    /// <summary>
    /// Extension helpers that prepare a copied media frame before it is rendered into a report.
    /// </summary>
    internal static class MediaFrameReportingHelper
    {
        #region Methods

        /// <summary>
        /// The zoom runs asynchronously on the UI dispatcher, so the frame may not be zoomed yet
        /// when this method returns.
        /// </summary>
        public static void ShowCompleteRoi(this IMediaFrameModel mediaFrameModel , IUIDispatcherContext uiContext)
        {
            uiContext.BeginInvoke(
                () =>
                {    
                    // Zoom to ROI twice in order to apply the thumbnail-scaling algorithm of
                    // the adapting processor correctly!
                    mediaFrameModel.Adapt(FrameAdaptMode.Zoom_ToROI);
                    mediaFrameModel.Adapt(FrameAdaptMode.Zoom_ToROI);
                });
        }

        /// <summary>
        /// Removes every annotation except colored lines, 3D orientation indicators and focus
        /// points. The cast throws if the frame does not also implement IAnnotationHost.
        /// </summary>
        public static void RemoveOverlays(this IMediaFrameModel mediaFrameModel)
        {
            var frameAnnotationHost = (IAnnotationHost)mediaFrameModel;

            // The filtered annotations are collected first, so RemoveAnnotation does not change the
            // collection the filter is still reading.
            frameAnnotationHost.Annotations
                               .Where(
                                   annotationModel => !(annotationModel is IColoredLineAnnotationModel) &&
                                                      !(annotationModel is IOrientationIndicator3DAnnotationModel) &&
                                                      !(annotationModel is IFocusPointAnnotationModel))
                               .ToList()
                               .ForEach(overlay => frameAnnotationHost.RemoveAnnotation(overlay));
        }

        #endregion
    }
}
