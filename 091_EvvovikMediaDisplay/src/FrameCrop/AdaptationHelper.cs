using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Visualization;

namespace Evvovik.MediaDisplay.FrameCrop
{
    /// <summary>
    /// The view state a frame has after adapting to a mode, worked out without changing the frame
    /// (the crop editor renders its preview from it). Follows the frame's own Adapt: None, Manual
    /// and KeepCurrentScale keep the view, Center only takes the panning back, every other mode
    /// shows the whole content centred at zoom 1.
    /// </summary>
    internal static class AdaptationHelper
    {
        public static FrameState ComputeAdaptation(FrameAdaptMode mode, FrameState state, VisualizationInfoResult visualizationInfo)
        {
            // The content's extent, where the frame reports it, else the state's own.
            var contentSize = visualizationInfo != null && !visualizationInfo.Roi.IsEmpty ? visualizationInfo.Roi.Size : state.ContentSize;

            switch (mode)
            {
                case FrameAdaptMode.None:
                case FrameAdaptMode.Manual:
                case FrameAdaptMode.KeepCurrentScale:
                    return new FrameState(state.Zoom, state.Panning, state.Resolution, contentSize);
                case FrameAdaptMode.Center:
                    return new FrameState(state.Zoom, new Vector(), state.Resolution, contentSize);
                default:
                    return new FrameState(1, new Vector(), state.Resolution, contentSize);
            }
        }
    }
}
