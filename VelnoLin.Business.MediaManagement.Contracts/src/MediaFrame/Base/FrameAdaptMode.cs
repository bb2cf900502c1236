
namespace VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base
{
    /// <summary>
    /// FrameAdaptMode values used by the callers.
    /// </summary>
    public enum FrameAdaptMode
    {
        /// <summary>
        /// Values are implicit from 0: None is 21, a default value is AdaptImageFillFrame, and
        /// inserting a member renumbers those after it.
        /// </summary>
        AdaptImageFillFrame,
        AdaptToViewport,
        BestFit,
        Blowup,
        COVERED,
        Center,
        ConstrainToSource,
        CurrentSizeToContent,
        Deflate,
        Fill,
        Fit,
        FitRoi,
        GrowInPaint,
        IfFirstSameAsRef,
        Inflate,
        KeepCurrentScale,
        KeepScaleAndIgnoreVisual,
        KeepScaleAndMoveInlays,
        Manual,
        MaximizeFrame,
        MaximizedViewReset,
        None,
        Orient,
        PanAndZoom,
        Reset,
        Size,
        Static,
        ToFit,
        UserFit,
        ZoomToFit,
        Zoom_ToROI,
    }
}
