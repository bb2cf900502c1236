namespace Evvovik.Api.Common.V2.Internal.Rendering
{
    using System.Linq;
    using System.Windows.Media.Imaging;

    using Evvovik.Api.Common.V2.Internal.MediaFrame;
    using Evvovik.Api.Common.V2.MediaFrame;
    using Evvovik.Api.Common.V2.Rendering;
    using Evvovik.Sidexis.Business.Common.Tools;

    using VelnoLin.Business.MediaManagement.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.Annotations;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
    using VelnoLin.Business.MediaManagement.MediaFrame;
    using VelnoLin.Tools.Extensions;

    /// <summary>PACS API internal MediaFrameRenderer implementation</summary>
    internal class MediaFrameRenderer : IMediaFrameRenderer
    {
        /// <summary>
        /// Dependency to OWS MediaFrameModelRenderService.
        /// </summary>
        private readonly IMediaFrameModelRenderService _mediaFrameModelRenderService;

        /// <summary>
        /// Dependency to Converter from Api MediaFrameSnapshot to Ows Frame.
        /// </summary>
        private readonly MediaFrameSnapshotConverter _mediaFrameSnapshotConverter;

        /// <summary>Init new MediaFrameRenderer</summary>
        /// <param name="mediaFrameModelRenderService">Instance of OWS MediaFrameModelRenderService.</param>
        /// <param name="mediaFrameSnapshotConverter">Instance of Converter from Api MediaFrameSnapshot to Ows Frame.</param>
        public MediaFrameRenderer(
            IMediaFrameModelRenderService mediaFrameModelRenderService,
            MediaFrameSnapshotConverter mediaFrameSnapshotConverter)
        {
            this._mediaFrameModelRenderService = mediaFrameModelRenderService;
            this._mediaFrameSnapshotConverter = mediaFrameSnapshotConverter;
        }

        /// <summary>
        /// Render any OWS frame and return the bitmap image
        /// </summary>
        /// <param name="frame">MediaFrame to render</param>
        /// <returns>Rendered frame</returns>
        public BitmapSource RenderMediaFrame(MediaFrameSnapshot frame)
        {
            // Each call converts the snapshot afresh, so annotation visibility changed by the
            // other overload never carries over to this one.
            IMediaFrameModel owsFrame = this._mediaFrameSnapshotConverter.ToOws(frame);

            DisableForeignFrameRotationIndicator(owsFrame);

            // The snapshot is passed on as well, because the pixel size is read from it rather
            // than from the converted frame.
            return this.RenderOwsFrame(frame, owsFrame);
        }

        /// <summary>
        /// Render any OWS frame and return the bitmap image
        /// </summary>
        /// <param name="frame">MediaFrame to render</param>
        /// <param name="renderPositionGuideAnnotations">Show or hide PositionGuide annotations</param>
        /// <param name="renderUserDefinedAnnotations">Show or hide UserDefinedAnnotations</param>
        /// <returns>Rendered frame</returns>
        public BitmapSource RenderMediaFrame(
            MediaFrameSnapshot frame,
            bool? renderPositionGuideAnnotations,
            bool? renderUserDefinedAnnotations)
        {
            IMediaFrameModel owsFrame = this._mediaFrameSnapshotConverter.ToOws(frame);

            // A null flag leaves those annotations as the converter produced them; only true or
            // false changes their visibility.
            if (renderPositionGuideAnnotations.HasValue)
            {
                owsFrame.Annotations.Where(annotationModel => annotationModel.IsPositionGuideAnnotation()).ForEach(
                    annotationModel =>
                        {
                            // Hiding is the inverse of rendering, so true shows the position guide
                            // annotations and false hides them.
                            annotationModel.IsHidden = !renderPositionGuideAnnotations.Value;
                        });
            }

            // Evaluated independently of the position guide flag, so both groups can be switched
            // in one call.
            if (renderUserDefinedAnnotations.HasValue)
            {
                owsFrame.Annotations.Where(annotationModel => annotationModel.IsUserDefinedAnnotation()).ForEach(
                    annotationModel =>
                        {
                            annotationModel.IsHidden = !renderUserDefinedAnnotations.Value;
                        });
            }

            // Runs after the caller's flags, so on a curved slice frame the rectangle annotations
            // stay hidden even when user annotations were asked to be shown.
            DisableForeignFrameRotationIndicator(owsFrame);

            return this.RenderOwsFrame(frame, owsFrame);
        }

        /// <summary>
        /// Disables rotation indicator if the frame does not own it
        /// </summary>
        /// <param name="owsFrame">owsFrame to Disable rotation indicator</param>
        private static void DisableForeignFrameRotationIndicator(IMediaFrameModel owsFrame)
        {
            // An exact type comparison, so a type derived from MediaFrameVolSliceCurvedModel is
            // not matched here.
            if (owsFrame.GetType() == typeof(MediaFrameVolSliceCurvedModel))
            {
                // Every rectangle annotation on such a frame is hidden, whatever the caller asked
                // for.
                owsFrame.Annotations.OfType<RectangleAnnotationModel>().ForEach(
                    rectangleAnnotationModel =>
                        {
                            rectangleAnnotationModel.IsHidden = true;
                        });
            }
        }

        /// <summary>
        /// Render any OWS frame and return the bitmap image
        /// </summary>
        /// <param name="frame">MediaFrame to render</param>
        /// <param name="frameToRender">Converted frame for ows</param>
        /// <returns>Rendered frame</returns>
        private BitmapSource RenderOwsFrame(MediaFrameSnapshot frame, IMediaFrameModel frameToRender)
        {
            // A null renderer means the service has no renderer for this frame model.
            IMediaFrameModelRenderer renderingManager = this._mediaFrameModelRenderService.TryGetRenderer(frameToRender);

            if (renderingManager == null)
            {
                // Thrown rather than returning null, so callers never receive an empty bitmap.
                throw new System.NotSupportedException("This frame can not be rendered. Perhaps the media is not supported by the frame type?");
            }

            // The output size comes from the original snapshot, not from the converted OWS frame.
            var frameSize = MediaFrameSnapshotConverter.GetFrameSizeInPixels(frame);
            return renderingManager.Render(frameSize, VelnoLin.Tools.Extensions.Rendering.VisualScaling.None, null, out _);
        }
    }
}
