namespace Evvovik.MediaDisplay.Model
{
    public sealed partial class MaximizedFrameInfo
    {
        /// <summary>
        /// The rotation (in degrees) the frame last showed while maximized; kept up to date while the frame is maximized.
        /// </summary>
        public double LastEffectiveRotation { get; set; }
    }
}
