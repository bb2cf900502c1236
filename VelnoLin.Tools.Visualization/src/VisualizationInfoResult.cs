using System.Windows;

namespace VelnoLin.Tools.Visualization
{
    /// <summary>
    /// What a frame reports about its current visualization when asked (TryGetVisualizationInfo);
    /// frames that cannot tell return null instead.
    /// </summary>
    public sealed class VisualizationInfoResult
    {
        public VisualizationInfoResult(CompiledCamera camera)
            : this(camera, Rect.Empty)
        {
        }

        public VisualizationInfoResult(CompiledCamera camera, Rect roi)
        {
            Camera = camera;
            Roi = roi;
        }

        public CompiledCamera Camera { get; }

        /// <summary>
        /// The region of interest of the shown content, in content coordinates; empty when the frame
        /// does not tell.
        /// </summary>
        public Rect Roi { get; }
    }
}
